/*
 * Hosts the player service for one named process inside a hidden Windows Forms message loop. The
 * constructor that takes a process name creates an invisible form and keeps the thread's
 * synchronization context in a static field, which other code uses to run work on this thread. It
 * also stores the name, so StartServiceHost must come after it: the name picks the service class
 * and builds the named-pipe address. Closing the form ends the loop, and host fault, close and
 * unknown-message events are only logged.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using JALLATIX.CU.Common;
using System.ServiceModel;
using System.ServiceModel.Channels;
using JALLATIX.CU.Entity;
using JALLATIX.EIVS.CoreService;
using JALLATIX.EIVS.Contract;

namespace JALLATIX.CU.RemoteService
{
    public class HiddenApplicationContext : ApplicationContext
    {
        /// <summary>
        /// 64 MiB (64 × 1024 × 1024 bytes), used both as the largest message and as the longest
        /// string the pipe reader accepts.
        /// </summary>
        private const int MAXCONTENTLENGTH = 67108864;
        public static SynchronizationContext UISynchronizationContext = null;
        private string processname = string.Empty;

        public HiddenApplicationContext(string processtypename)
        {
            Form form1 = new Form();
            form1.ShowInTaskbar = false;
            LogService.Debug("HiddenApplicationContext ===>>>>1");
            // Read after the Form is created: constructing a control installs a
            // WindowsFormsSynchronizationContext on a thread that has none, so Current is this
            // thread's context. Only this constructor sets the static, and a later instance
            // overwrites it.
            UISynchronizationContext = SynchronizationContext.Current;
            form1.Visible = false;
            form1.FormClosed += new FormClosedEventHandler(Form1FormClosed);
            processname = processtypename;
        }

        public void StartServiceHost()
        {
            ServiceHost serviceHost;
            if (processname == "TVWall")
            {
                serviceHost = new ServiceHost(typeof(TVWallPlayerWindowService));
            }
            else
            {
                serviceHost = new ServiceHost(typeof(PlayerWindowService));
            }
            LogService.Debug("HiddenApplicationContext ===>>>>2");
            // A ReceiveTimeout of MaxValue keeps an idle client session open instead of letting
            // the receive timeout end it.
            NetNamedPipeBinding binding = new NetNamedPipeBinding { ReaderQuotas = { MaxStringContentLength = MAXCONTENTLENGTH }, ReceiveTimeout = TimeSpan.MaxValue, MaxConnections = 100, MaxReceivedMessageSize = MAXCONTENTLENGTH };
            serviceHost.AddServiceEndpoint(typeof(IOcxPlayerWindow), binding, string.Format("net.pipe://localhost/" + processname + "/Process"));

            serviceHost.Faulted += new EventHandler(host_Faulted);
            serviceHost.Closed += new EventHandler(host_Closed);
            serviceHost.UnknownMessageReceived += new EventHandler<UnknownMessageReceivedEventArgs>(host_UnknownMessageReceived);
            LogService.Debug("HiddenApplicationContext ===>>>>3");
            serviceHost.Open();
            LogService.Debug("HiddenApplicationContext ===>>>>4");
        }

        /// <summary>
        /// Leaves the static synchronization context, the process name and the close handler unset.
        /// </summary>
        public HiddenApplicationContext()
        {
            Form form1 = new Form();
            form1.ShowInTaskbar = false;
            form1.Visible = false;
        }

        private void host_UnknownMessageReceived(object sender, UnknownMessageReceivedEventArgs e)
        {
            LogService.Fatal("host_UnknownMessageReceived====>>" + e.Message);
        }

        private void host_Closed(object sender, EventArgs e)
        {
            LogService.Fatal("host_Closed===>>" + e);
        }

        private void host_Faulted(object sender, EventArgs e)
        {
            LogService.Fatal("host_Faulted===>>" + sender + e);
        }

        private void Form1FormClosed(object sender, FormClosedEventArgs e)
        {
            LogService.Debug("Form1FormClosed ===>>" + e);
            // Ends the message loop running this context, which lets the process leave its UI
            // thread.
            ExitThread();
        }
    }
}
