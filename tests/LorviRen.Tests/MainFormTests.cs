using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace LorviRen.Tests
{
    // L1: the program's start. Needs a display (xvfb-run).
    public class MainFormTests
    {
        private class ProbeForm : frmEmbeddableForm
        {
            internal static Thread BuiltOn;
            public ProbeForm(cGlobal global) { BuiltOn = Thread.CurrentThread; }
        }

        private static readonly BlockingCollection<Action> ui_queue = new BlockingCollection<Action>();
        private static Thread ui_thread;

        /// <summary>
        /// Runs body on the one UI thread that every test shares (mono's WinForms posts the
        /// completion of the BackgroundWorker that builds the screens to the thread that first made
        /// its synchronization context, so a second UI thread would never see its screens), with
        /// the settings in a new, empty application data folder.
        /// </summary>
        internal static void RunOnUiThread(Action body)
        {
            string config = Path.Combine(Path.GetTempPath(), "lorviren-tests-" + Guid.NewGuid().ToString("N"));
            Exception error = null;
            lock (ui_queue)
            {
                if (ui_thread == null)
                {
                    ui_thread = new Thread(() => { foreach (Action a in ui_queue.GetConsumingEnumerable()) a(); }) { IsBackground = true };
                    ui_thread.SetApartmentState(ApartmentState.STA);
                    ui_thread.Start();
                }
            }
            using (var done = new ManualResetEventSlim())
            {
                ui_queue.Add(() =>
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
                    try { body(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
            {
                throw new Exception("On the UI thread: " + error.Message, error);
            }
        }

        internal static void PumpUntil(Func<bool> done, int seconds = 20)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void Started_as_Program_does_the_main_window_opens_on_the_login_screen()
        {
            RunOnUiThread(() =>
            {
                using (var main = new frmMain(new string[0]))
                {
                    main.Show();
                    PumpUntil(() => main.Global.Current_Embedded_Form_Name == "FRMLOGIN");

                    Assert.Equal("FRMLOGIN", main.Global.Current_Embedded_Form_Name);
                    var login = Assert.IsType<frmLogin>(Assert.Single(main.pnlWorkspace.Controls.Cast<Control>()));
                    Assert.Same(main.Global.Instantiated_Forms["FRMLOGIN"], login);
                    Assert.True(login.txtUsername.Visible && login.txtPassword.Visible && login.chkRemember.Visible);
                    Assert.False(main.pnlMenu.Visible);

                    Assert.Equal("LorviRen", main.lblProgramTitle.Text);
                    Assert.NotNull(main.Icon);

                    // A screen is built on the UI thread that shows it, not on the builder's worker.
                    main.Global.Available_Forms["FRMPROBE"] = typeof(ProbeForm);
                    main.Global.ShowForm("FRMPROBE");
                    PumpUntil(() => main.Global.Current_Embedded_Form_Name == "FRMPROBE");
                    Assert.Same(Thread.CurrentThread, ProbeForm.BuiltOn);
                    main.Close();
                }
            });
        }
    }
}
