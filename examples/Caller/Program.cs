using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using JALLATIX.CU.CommonBusiness.MediaPlayer;
using JALLATIX.CU.RemoteService;
using JALLATIX.EIVS.Contract;

namespace Caller
{
    /// <summary>
    /// Caller.exe &lt;name&gt; &lt; operations: starts the helper process's Main in this process, opens one
    /// session as the main client would, and runs one operation per input line
    /// ("OperationName arg1 arg2 ...", # starts a comment), printing each result and callback.
    /// </summary>
    public static class Program
    {
        private static readonly object consoleLock = new object();

        private static DateTime lastOutput = DateTime.Now;

        public static void Main(string[] args)
        {
            string name = args.Length > 0 ? args[0] : JALLATIX.CU.RemoteService.Program.TvWallProcessName;
            var host = new Thread(() =>
            {
                JALLATIX.CU.RemoteService.Program.Main(new[] { name });
                Environment.Exit(0);
            });
            host.SetApartmentState(ApartmentState.STA);
            host.Start();
            while (HiddenApplicationContext.UISynchronizationContext == null)
            {
                Thread.Sleep(50);
            }
            // Returns once the message loop runs, i.e. once the start has finished.
            HiddenApplicationContext.UISynchronizationContext.Send(k => { }, null);
            if (name == JALLATIX.CU.RemoteService.Program.TvWallProcessName)
            {
                HiddenApplicationContext.UISynchronizationContext.Send(k => CreateTvWallPlayer(), null);
            }

            OperationContext.Current = new OperationContext(new CallerChannel(Print));
            PlayerWindowService service = name == JALLATIX.CU.RemoteService.Program.TvWallProcessName ? new TVWallPlayerWindowService() : new PlayerWindowService();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
                {
                    Print(Run(service, line));
                }
            }
            // Lets the callbacks of the last operations arrive before the session ends.
            while (DateTime.Now - lastOutput < TimeSpan.FromSeconds(1))
            {
                Thread.Sleep(100);
            }
            service.Close();
            Environment.Exit(0);
        }

        /// <summary>
        /// What the WPF dispatcher does in TvWallController.CreateTvWallPlayer: WPF does not exist
        /// under Mono, so the wall player is made here on the UI thread and put in place by reflection.
        /// </summary>
        public static void CreateTvWallPlayer()
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            var player = new TVWallPlayer(true);
            typeof(TvWallController).GetField("Player", flags).SetValue(null, player);
            player.OnTvWallEvent += (Action<string>)Delegate.CreateDelegate(typeof(Action<string>), typeof(TvWallController).GetMethod("Player_OnTvWallEvent", flags));
        }

        private static string Run(object service, string line)
        {
            var words = Regex.Matches(line, "\"[^\"]*\"|\\S+").Cast<Match>().Select(m => m.Value.Trim('"')).ToList();
            var method = typeof(IOcxPlayerWindow).GetMethods().Concat(typeof(IOcx).GetMethods()).FirstOrDefault(m => m.Name == words[0]);
            if (method == null)
            {
                return words[0] + " => unknown operation";
            }
            try
            {
                var parameters = method.GetParameters();
                var values = parameters.Select((p, i) => Convert(i + 1 < words.Count ? words[i + 1] : string.Empty, p.ParameterType)).ToArray();
                object result = method.Invoke(service, values);
                return words[0] + " => " + (method.ReturnType == typeof(void) ? "void" : result);
            }
            catch (Exception ex)
            {
                return words[0] + " => error: " + (ex.InnerException ?? ex).Message;
            }
        }

        private static object Convert(string word, Type type)
        {
            if (type == typeof(int[]))
            {
                return word.Split(',').Select(int.Parse).ToArray();
            }
            return System.Convert.ChangeType(word, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static void Print(string text)
        {
            lock (consoleLock)
            {
                Console.WriteLine(text);
                lastOutput = DateTime.Now;
            }
        }
    }
}
