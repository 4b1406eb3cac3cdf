using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using JALLATIX.CU.RemoteService;
using Program = JALLATIX.CU.RemoteService.Program;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RemoteService.Tests
{
    /// <summary>
    /// The TVWall helper process, started in the test process as Main starts it, with the WPF
    /// dispatcher's part done by the example's CreateTvWallPlayer (WPF does not exist under Mono).
    /// </summary>
    public sealed class ProcessFixture : IDisposable
    {
        private readonly Thread host;

        public ProcessFixture()
        {
            host = new Thread(() => Program.Main(new[] { Program.TvWallProcessName }));
            host.SetApartmentState(ApartmentState.STA);
            host.Start();
            while (HiddenApplicationContext.UISynchronizationContext == null)
            {
                Thread.Sleep(20);
            }
            OnUiThread(() =>
            {
                #pragma warning disable CS0618 // The window's thread id, as frmOCX reports it.
                UiThreadId = AppDomain.GetCurrentThreadId();
#pragma warning restore CS0618
                Caller.Program.CreateTvWallPlayer();
            });
        }

        public int UiThreadId { get; private set; }

        public static void OnUiThread(Action action)
        {
            HiddenApplicationContext.UISynchronizationContext.Send(k => action(), null);
        }

        public void Dispose()
        {
            OnUiThread(System.Windows.Forms.Application.ExitThread);
            host.Join();
        }
    }

    [CollectionDefinition("process")]
    public class ProcessCollection : ICollectionFixture<ProcessFixture>
    {
    }

    /// <summary>
    /// One client session: the service instance WCF would make, with this session's channel as
    /// OperationContext.Current on the calling thread, and the callbacks it received.
    /// </summary>
    public sealed class Session : IDisposable
    {
        private readonly OperationContext context;

        public readonly ConcurrentQueue<string> Callbacks = new ConcurrentQueue<string>();

        public Session(bool tvWall = true)
        {
            context = new OperationContext(new Caller.CallerChannel(Callbacks.Enqueue));
            Use();
            Service = tvWall ? new TVWallPlayerWindowService() : new PlayerWindowService();
        }

        public PlayerWindowService Service { get; private set; }

        /// <summary>
        /// Makes this session's channel the calling thread's operation context.
        /// </summary>
        public PlayerWindowService Use()
        {
            OperationContext.Current = context;
            return Service;
        }

        /// <summary>
        /// The first callback that contains all the texts, waiting up to the timeout for it.
        /// </summary>
        public string WaitFor(int timeoutMs, params string[] texts)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            do
            {
                var found = Callbacks.FirstOrDefault(c => texts.All(c.Contains));
                if (found != null)
                {
                    return found;
                }
                Thread.Sleep(20);
            }
            while (DateTime.Now < end);
            return null;
        }

        /// <summary>
        /// Logs the process in as admin and makes this session's window.
        /// </summary>
        public Session LoginWithWindow()
        {
            Use();
            Assert.Equal(0, Service.IVS_OCX_Login(Data.LoginXml("admin", "Admin@123")));
            Service.CreateWindow();
            return this;
        }

        public void Dispose()
        {
            Service.Close();
        }
    }

    /// <summary>
    /// What the main client sends: login info and passwords encrypted with the KMC key.
    /// </summary>
    public static class Data
    {
        public static string Encrypt(string plain, string hexKey = null)
        {
            hexKey = hexKey ?? ConfigurationManager.AppSettings["KmcKey"];
            using (var aes = Aes.Create())
            {
                aes.Key = Enumerable.Range(0, 32).Select(i => Convert.ToByte(hexKey.Substring(i * 2, 2), 16)).ToArray();
                aes.GenerateIV();
                byte[] plainBytes = Encoding.UTF8.GetBytes(plain);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }

        public static string LoginXml(string user, string password, string domain = "", string ip = "127.0.0.1")
        {
            return "<LoginInfo><LoginName>" + user + "</LoginName><LoginPassword>" + (password.Length > 0 ? Encrypt(password) : "")
                + "</LoginPassword><LoginIp>" + ip + "</LoginIp><LoginPort>9900</LoginPort><DomainName>" + domain + "</DomainName></LoginInfo>";
        }

        public static string LogFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["LogFile"]); }
        }

        /// <summary>
        /// The log lines written since the given length of the log file.
        /// </summary>
        public static string LogSince(long length)
        {
            using (var stream = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(length, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }

        public static long LogLength
        {
            get { return File.Exists(LogFile) ? new FileInfo(LogFile).Length : 0; }
        }

        public static object GetField(object target, string name)
        {
            var type = target as Type ?? target.GetType();
            FieldInfo field = null;
            for (; field == null && type != null; type = type.BaseType)
            {
                field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            }
            return field.GetValue(target is Type ? null : target);
        }
    }
}
