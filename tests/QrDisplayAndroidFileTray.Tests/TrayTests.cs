/*
 * Checks what Program.Start sets up (tables, view, listener pages and tray menu) and what each
 * menu item does to the listener, the startup setting and the message loop.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace QrDisplayAndroidFileTray.Tests
{
    public class TrayTests
    {
        [Fact]
        public void StartCreatesTheDatabaseListensAndGivesTheMenuToTheIcon()
        {
            App.Start();

            // Parameter is created by Database.createTableParameterTbl; the other three come from
            // Program.createTables.
            foreach (string table in new[] { "DeviceSettings", "StartupTask", "DQRDataSavingTransaction", "Parameter" })
            {
                Assert.True(Database.checkTableIsExist(table), table);
            }
            // The view shows StartupTask, which holds one row for the autostart setting.
            Assert.Equal(1, Database.Select("Select * From Dqr_Setting").Rows.Count);
            Assert.Contains("\"message\": \"success\"", App.Get("ping"));
            // Pages other than ping get their own replies from the listener, not an error.
            Assert.Contains("\"message\": \"not found\"", App.Get("favicon.ico"));
            Assert.Contains("\"message\": \"end\"", App.Get("other"));
            Assert.Same(MyMenu.contextMenu, MyMenu.trayIcon.ContextMenu);
            Assert.Equal(new[] { "Qr Display - Android File", "Setting", "Control", "Quit" },
                MyMenu.contextMenu.MenuItems.Cast<MenuItem>().Select(item => item.Text));
        }

        [Fact]
        public void StartTablesKeepTheirRows()
        {
            App.Start();
            Database.Select11("Update DeviceSettings set Value = @s3 where Name = @s2", "mtplocation", "/media/phone");

            // Running createTables again inserts nothing, because each insert is skipped when its
            // Name already exists, so the two rows and the changed value stay.
            Program.createTables();

            Assert.Equal(2, Database.Select("Select * From DeviceSettings").Rows.Count);
            Assert.Equal("/media/phone", App.Setting("mtplocation"));
            // Restores the empty folder for later tests.
            Database.Select11("Update DeviceSettings set Value = @s3 where Name = @s2", "mtplocation", "");
        }

        [Fact]
        public void StopAndStartMenuItemsStopAndStartTheListener()
        {
            App.Start();

            // Stopping closes the port, so the request fails, and the menu enables only Start.
            App.OnUi(() => MyMenu.stopMenuItem.PerformClick());
            Assert.Throws<WebException>(() => App.Get("ping"));
            Assert.True(MyMenu.startMenuItem.Enabled);
            Assert.False(MyMenu.stopMenuItem.Enabled);

            App.OnUi(() => MyMenu.startMenuItem.PerformClick());
            Assert.Contains("success", App.Get("ping"));
            Assert.False(MyMenu.startMenuItem.Enabled);
            Assert.True(MyMenu.stopMenuItem.Enabled);
        }

        [Fact]
        public void LaunchAtStartupIsRecordedAndTheCheckMarkFollowsTheDatabase()
        {
            App.Start();
            Database.Select1("Update StartupTask set Value = @s3 where Name = @s2", "autostart", "1");
            // Set1 reads the check mark from the StartupTask row.
            App.OnUi(MyMenu.Set1);
            Assert.True(MyMenu.autoStartMenuItem.Checked);

            // Clicking the item clears the setting, which is stored as the text "NULL", and
            // reports a group policy message.
            string message = App.AnswerMessageBox(MyMenu.autoStartMenuItem.PerformClick);
            Assert.Contains("group policy", message);
            Assert.Equal("NULL", Database.Select("Select Value From StartupTask").Rows[0][0]);
            App.OnUi(MyMenu.Set1);
            Assert.False(MyMenu.autoStartMenuItem.Checked);

            // With the row gone, the click reports that the menu is out of step with the table;
            // createTables then puts the row back.
            Database.Select1("Delete From StartupTask");
            message = App.AnswerMessageBox(MyMenu.autoStartMenuItem.PerformClick);
            Assert.Contains("sync with Database StartupTask table", message);
            Program.createTables();
        }

        [Fact]
        public void QuitStopsTheListenerAndEndsTheMessageLoop()
        {
            App.Start();

            // Quit stops the listener and ends the message loop, so the UI thread exits; the next
            // App.Start sees the dead thread and starts a new loop without running Program.Start
            // again.
            App.OnUi(() => MyMenu.exitMenuItem.PerformClick());

            Assert.True(App.ui.Join(10000));
            Assert.False(MyHttpListener._listener.IsListening);
        }

        [Fact]
        public void CaughtErrorsAreWrittenToTheLog()
        {
            App.Start();

            // A query against a missing table returns an empty table instead of throwing, and the
            // caught error is written to the log.
            Assert.Equal(0, Database.Select("Select * From TableDroppedByHand").Rows.Count);

            Assert.Contains("no such table: TableDroppedByHand", File.ReadAllText(Writer.file));
        }
    }
}
