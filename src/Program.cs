/*
 * Starts the helper process named by its first argument. It logs the start, creates a WPF
 * Application object, builds the hidden context with that name, calls IVSSdk.Init and opens the
 * service host. For the name TVWall it also wires the OCX events, creates the wall player and
 * starts the sequence plan runner. It then runs the WinForms message loop, and after the loop
 * returns it stops the sequence plan child thread and logs the end.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using JALLATIX.CU.OCX;
using JALLATIX.EIVS.CoreService;

namespace JALLATIX.CU.RemoteService
{
    /// <summary>
    /// The start: "RemoteService.exe &lt;name&gt;" serves the player on
    /// net.pipe://localhost/&lt;name&gt;/Process; the name TVWall also drives the TV walls.
    /// </summary>
    public static class Program
    {
        public const string TvWallProcessName = "TVWall";

        [STAThread]
        public static void Main(string[] args)
        {
            // With no argument the process prints the usage and exits before anything is logged or
            // opened.
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: RemoteService.exe <process name>");
                return;
            }
            string name = args[0];
            LogService.Info("RemoteService start: " + name);
            try
            {
                // A failure here is logged and startup goes on, so the process then runs without a
                // WPF Application object.
                CreateWpfApplication();
            }
            catch (Exception ex)
            {
                LogService.Error("CreateWpfApplication failed", ex);
            }
            var context = new HiddenApplicationContext(name);
            IVSSdk.Init();
            context.StartServiceHost();
            LogService.Info("RemoteService host open on net.pipe://localhost/" + name + "/Process");
            if (name == TvWallProcessName)
            {
                TvWallController.InitOcxEvent();
                try
                {
                    TvWallController.CreateTvWallPlayer();
                }
                catch (Exception ex)
                {
                    // A failed wall player is only logged, and the sequence plan runner below
                    // still starts.
                    LogService.Error("CreateTvWallPlayer failed", ex);
                }
                SequencePlanCommandWrapper.Run();
            }
            Application.Run(context);
            // This runs only once Application.Run returns, that is, after the message loop has
            // ended.
            SequencePlanCommandWrapper.StopChildThread();
            LogService.Info("RemoteService end: " + name);
        }

        /// <summary>
        /// The WPF application the TV-wall code dispatches to; never run: the WinForms loop
        /// pumps its dispatcher on this thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CreateWpfApplication()
        {
            // The object is not stored because constructing a WPF Application makes it
            // Application.Current. OnExplicitShutdown keeps it alive when WPF windows close.
            // NoInlining keeps the WPF types out of Main's compilation, so a WPF load failure is
            // thrown in this method and caught in Main.
            new System.Windows.Application { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };
        }
    }
}
