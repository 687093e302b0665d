/*
 * Drives the settings window through the tray menu on the UI thread and checks the stored settings
 * and the port the listener serves.
 */
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace QrDisplayAndroidFileTray.Tests
{
    public class SettingTests
    {
        /// <summary>
        /// Opens the window from its menu item, then fills the text boxes, which are found by their
        /// control names.
        /// </summary>
        private static void Fill(string port, string folder)
        {
            App.OnUi(() =>
            {
                MyMenu.settingMenuItem.PerformClick();
                GlobalStatic.form1.Controls["portTextBox"].Text = port;
                GlobalStatic.form1.Controls["mtpLocationTextBox"].Text = folder;
            });
        }

        private static void Save()
        {
            // The click runs on the UI thread, where the window was created.
            App.OnUi(() => ((Button)GlobalStatic.form1.Controls["saveButton"]).PerformClick());
        }

        [Fact]
        public void SaveStoresThePortAndFolderAndMovesTheListener()
        {
            App.Start();
            // The finally block puts back port 8080 and an empty folder so that later tests see
            // the defaults.
            try
            {
                Fill("8099", "/media/phone");
                Save();

                Assert.True(GlobalStatic.form1.IsDisposed);
                Assert.Equal("8099", App.Setting("port"));
                Assert.Equal("/media/phone", App.Setting("mtplocation"));
                Assert.Equal("/media/phone", GlobalStatic.mtpLocation);
                Assert.Contains("success", App.Get("ping", 8099));
                // After the move, the old port no longer answers.
                Assert.Throws<WebException>(() => App.Get("ping", 8080));
            }
            finally
            {
                Fill("8080", "");
                Save();
            }
            Assert.Contains("success", App.Get("ping", 8080));
        }

        [Fact]
        public void PortThatIsNotANumberIsRefused()
        {
            App.Start();
            Fill("abc", "/media/phone");

            // MessageBox.Show blocks the UI thread, so AnswerMessageBox closes the box from
            // another thread and returns its text.
            string message = App.AnswerMessageBox(Save);

            Assert.Contains("whole number", message);
            Assert.Equal("8080", App.Setting("port"));
            Assert.Equal("", App.Setting("mtplocation"));
            Assert.Contains("success", App.Get("ping", 8080));
            // A refused save leaves the window open, so the test closes it.
            App.OnUi(GlobalStatic.form1.Close);
        }
    }
}
