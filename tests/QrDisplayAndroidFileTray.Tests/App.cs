using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QrDisplayAndroidFileTray.Tests
{
    /// <summary>
    /// Runs the program as Main does: Program.Start, then the message loop, on one UI thread (Mono's
    /// WinForms serves a loop only on the thread that made its windows). Tests hand UI work to it.
    /// The loop has a main form because in the test host Mono posts a quit without one to another
    /// thread's queue.
    /// </summary>
    public static class App
    {
        public static Thread ui;
        private static Form invoker;

        public static void Start()
        {
            if (ui == null || !ui.IsAlive)
            {
                bool first = ui == null;
                ManualResetEvent ready = new ManualResetEvent(false);
                ui = new Thread(() =>
                {
                    if (first)
                    {
                        Program.Start();
                    }
                    invoker = new Form { ShowInTaskbar = false };
                    IntPtr handle = invoker.Handle;
                    ready.Set();
                    Application.Run(new ApplicationContext(invoker));
                });
                ui.SetApartmentState(ApartmentState.STA);
                ui.IsBackground = true;
                ui.Start();
                ready.WaitOne();
            }
            if (!MyHttpListener._listener.IsListening)
            {
                GlobalStatic.myHttpListener.Start(false);
            }
        }

        public static void OnUi(Action action)
        {
            invoker.Invoke(action);
        }

        public static string Setting(string name)
        {
            return Database.Select("Select Name, Value From DeviceSettings").Rows.Cast<System.Data.DataRow>().Single(row => row[0].ToString() == name)[1].ToString();
        }

        public static string Get(string page, int port = 8080)
        {
            using (WebClient client = new WebClient())
            {
                return client.DownloadString("http://localhost:" + port + "/" + page);
            }
        }

        public static string Post(string page, string body)
        {
            using (WebClient client = new WebClient())
            {
                return client.UploadString("http://localhost:" + GlobalStatic.port + "/" + page, body);
            }
        }

        /// <summary>
        /// Runs the action on the UI thread, closes the message box it shows, and returns its text.
        /// </summary>
        public static string AnswerMessageBox(Action action)
        {
            string text = null;
            Thread closer = new Thread(() =>
            {
                for (int i = 0; i < 100 && text == null; i++)
                {
                    Thread.Sleep(100);
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                    if (box != null)
                    {
                        text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                        box.Invoke(new Action(box.Close));
                    }
                }
            });
            closer.Start();
            OnUi(action);
            closer.Join();
            return text;
        }
    }
}
