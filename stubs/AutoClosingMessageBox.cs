// Stand-in for the AutoClosingMessageBox NuGet package, which is not served here. It holds only the
// member that CustomAutoClosingMessageBox calls: a WinForms message box that closes itself after
// the timeout.
namespace System.Windows.Forms
{
    public class AutoClosingMessageBox
    {
        /// <summary>
        /// Shows the message box; after timeout milliseconds it closes it and returns defaultResult,
        /// else the button that was clicked.
        /// </summary>
        public static DialogResult Show(string text, string caption = null, int timeout = 1000, MessageBoxButtons buttons = MessageBoxButtons.OK, DialogResult defaultResult = DialogResult.None)
        {
            bool timedOut = false;
            using (Timer timer = new Timer { Interval = timeout })
            {
                timer.Tick += delegate
                {
                    timer.Stop();
                    foreach (Form form in Application.OpenForms)
                    {
                        if (form.GetType().Name == "MessageBoxForm" && form.Text == (caption ?? ""))
                        {
                            timedOut = true;
                            form.Close();
                            break;
                        }
                    }
                };
                timer.Start();
                DialogResult result = MessageBox.Show(text, caption ?? "", buttons);
                return timedOut ? defaultResult : result;
            }
        }
    }
}
