/*
 * Builds and drives the system-tray menu for the QR display program, with every field and method
 * static so all handlers share one set of menu items. SetTrayIcon creates the tray icon and hooks
 * its MouseDown. Set wires the click handlers, sets the item states and assembles the menu tree.
 * Set1 later refreshes only the states, without adding items. The Start and Stop items follow the
 * HTTP listener's real IsListening value after each action, the startup check mark is read from
 * the Dqr_Setting table, and Quit stops the QR helper threads and the listener before ending the
 * message loop.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace QrDisplayAndroidFileTray
{
    public class MyMenu
    {
        /// <summary>
        /// Root menu that Set fills with the product, Setting, Control and Quit items.
        /// </summary>
        public static ContextMenu contextMenu = new ContextMenu();
        /// <summary>
        /// Submenu that Set fills with the port label, Start, Launch at startup and Stop.
        /// </summary>
        public static MenuItem portMenuItem = new MenuItem("Control");
        public static MenuItem productMenuItem = new MenuItem("Qr Display - Android File");
        /// <summary>
        /// Shows Application.ProductVersion and is disabled by Set, so it only labels the product
        /// submenu.
        /// </summary>
        public static MenuItem versionMenuItem = new MenuItem(Application.ProductVersion);
        public static MenuItem autoStartMenuItem = new MenuItem("Launch at startup");
        public static MenuItem settingMenuItem = new MenuItem("Setting");
        public static MenuItem exitMenuItem = new MenuItem("Quit");
        public static MenuItem startMenuItem = new MenuItem("Start");
        public static MenuItem stopMenuItem = new MenuItem("Stop");
        /// <summary>
        /// Null until SetTrayIcon runs; if creating the icon throws, it stays null.
        /// </summary>
        public static System.Windows.Forms.NotifyIcon trayIcon;
        public static System.Drawing.Icon icon;
        /// <summary>
        /// Takes GlobalStatic.port when the class is first initialized, so its text can be stale;
        /// Set and Set1 rewrite it from the current port, and both disable it so it acts as a
        /// label.
        /// </summary>
        public static MenuItem listenerPortMenuItem = new MenuItem(GlobalStatic.port.ToString());
        /// <summary>
        /// Loads the tray image from the embedded resource bitmap and shows it. MouseDown is
        /// subscribed rather than a click event, so the handler runs as soon as a button goes down.
        /// Removing the handler before adding it keeps a single subscription, because removing a
        /// handler that is not attached does nothing. Any failure is reported in a message box, not
        /// rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetTrayIcon()
        {
            try
            {
                // GetHicon turns the resource bitmap into a native icon handle, which
                // Icon.FromHandle wraps for the NotifyIcon.
                icon = System.Drawing.Icon.FromHandle(QrDisplayAndroidFileTray.Properties.Resources.pc_with_qr_code_concept_colored_icon_vector__1_.GetHicon());
                trayIcon = new System.Windows.Forms.NotifyIcon()
                {
                    Icon = icon,
                    Visible = true
                };
                {
                    try
                    {
                        trayIcon.MouseDown -= TrayIcon_MouseClick;
                    }
                    catch
                    {

                    }
                    trayIcon.MouseDown += TrayIcon_MouseClick;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Flips the startup option in memory and on the check mark, then updates the StartupTask
        /// row. The value written is "NULL" when turning the option off, and the active ID when
        /// turning it on. A result of 1 or more (the row was updated) selects the group-policy
        /// message; otherwise the database message is shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AutoStartMenuItem_Click(object sender, EventArgs e)
        {
            // The in-memory flag and the check mark are flipped before the database call, so if
            // the update throws they stay flipped while only the exception text is shown.
            try
            {
                if (autoStartMenuItem.Checked == true)
                {
                    GlobalStatic.autoStart = false;
                    autoStartMenuItem.Checked = false;
                    if (Database.Select1("Update StartupTask set Value = @s3 where Name = @s2", GlobalStatic.propertyNameAutoStart, "NULL") >= 1)
                    {
                        MessageBox.Show("This option is controlled by group policy which will be applied soon!.");
                    }
                    else
                    {
                        MessageBox.Show("This option is sync with Database StartupTask table. Please check data carefully.");
                    }
                }
                else
                {
                    GlobalStatic.autoStart = true;
                    autoStartMenuItem.Checked = true;
                    if (Database.Select1("Update StartupTask set Value = @s3 where Name = @s2", GlobalStatic.propertyNameAutoStart, GlobalStatic.autoStartActiveID) >= 1)
                    {
                        MessageBox.Show("This option is controlled by group policy which will be applied soon!.");
                    }
                    else
                    {
                        MessageBox.Show("This option is sync with Database StartupTask table. Please check data carefully.");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Wires the menu handlers, sets the item states and adds every item to its parent. Each
        /// handler except the startup one is removed before it is added, so a second call still
        /// leaves one handler per item. Items are appended to the menus on every call, and nothing
        /// here clears the menus first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Set()
        {
            try
            {
                settingMenuItem.Click -= SettingMenuItem_Click;
            }
            catch
            {

            }
            try
            {
                startMenuItem.Click -= StartMenuItem_Click;
            }
            catch
            {

            }
            try
            {
                stopMenuItem.Click -= StopMenuItem_Click;
            }
            catch
            {

            }
            try
            {
                exitMenuItem.Click -= ExitMenuItem_Click;
            }
            catch
            {

            }
            settingMenuItem.Click += SettingMenuItem_Click;
            autoStartMenuItem.Click += AutoStartMenuItem_Click;
            startMenuItem.Click += StartMenuItem_Click;
            stopMenuItem.Click += StopMenuItem_Click;
            exitMenuItem.Click += ExitMenuItem_Click;
            try
            {
                // Exactly one of Start and Stop ends up enabled. A listener that is still null has
                // never been created, so it is treated like a stopped one.
                if (MyHttpListener._listener != null)
                {
                    if (MyHttpListener._listener.IsListening)
                    {
                        startMenuItem.Enabled = false;
                        stopMenuItem.Enabled = true;
                    }
                    else
                    {
                        startMenuItem.Enabled = true;
                        stopMenuItem.Enabled = false;
                    }
                }
                else
                {
                    startMenuItem.Enabled = true;
                    stopMenuItem.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                // The log write has its own try so that a failing logger cannot stop the message
                // and the fallback Start-enabled state below.
                try
                {
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "Set MenuItem " + ex.Message.ToString() + Environment.NewLine + ex.GetType().ToString() + Environment.NewLine + ex.StackTrace.ToString());
                }
                catch
                {

                }
                MessageBox.Show(ex.Message);
                startMenuItem.Enabled = true;
                stopMenuItem.Enabled = false;
            }
            try
            {
                // Scans every settings row instead of filtering in SQL. Names are trimmed and
                // lower-cased on both sides, so a stored name " AUTOSTART " would match a property
                // name of "AutoStart". If several rows match, the last one wins. A row that
                // throws, for example one missing the name column, is skipped.
                System.Data.DataTable dt = Database.Select("Select * From Dqr_Setting");
                string registerStatus = "NULL";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        if (dt.Rows[i][GlobalStatic.propertyNameName].ToString().Trim().ToLower() == GlobalStatic.propertyNameAutoStart.Trim().ToLower())
                        {
                            registerStatus = dt.Rows[i][GlobalStatic.propertyNameValue].ToString().Trim();
                        }
                    }
                    catch
                    {

                    }
                }
                // Only the stored value is lower-cased; autoStartActiveID is compared as it
                // stands. With no matching row, registerStatus keeps its "NULL" default.
                if (registerStatus.Trim().ToLower() == GlobalStatic.autoStartActiveID)
                {
                    autoStartMenuItem.Checked = true;
                }
                else
                {
                    autoStartMenuItem.Checked = false;
                }
            }
            catch
            {
                // Any failure, such as the query throwing, leaves the startup option shown as off.
                autoStartMenuItem.Checked = false;
            }
            listenerPortMenuItem.Text = GlobalStatic.port.ToString();
            listenerPortMenuItem.Enabled = false;
            // Resulting tree: product (version), Setting, Control (port, Start, Launch at startup,
            // Stop), Quit.
            portMenuItem.MenuItems.Add(listenerPortMenuItem);
            portMenuItem.MenuItems.Add(startMenuItem);
            portMenuItem.MenuItems.Add(autoStartMenuItem);
            portMenuItem.MenuItems.Add(stopMenuItem);

            versionMenuItem.Enabled = false;
            productMenuItem.MenuItems.Add(versionMenuItem);
            listenerPortMenuItem.Text = GlobalStatic.port.ToString();
            contextMenu.MenuItems.Add(productMenuItem);
            contextMenu.MenuItems.Add(settingMenuItem);
            contextMenu.MenuItems.Add(portMenuItem);
            contextMenu.MenuItems.Add(exitMenuItem);
        }
        /// <summary>
        /// Empty handler: attaching it would make a click do nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UnRegisterMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RegisterMenuItem_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Refreshes the port label, the Start/Stop enablement and the startup check mark with the
        /// same rules as Set, but adds no items and attaches no handlers. TrayIcon_MouseClick calls
        /// it on a right-button press, so the menu reflects the current listener and database state
        /// each time the right button goes down.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Set1()
        {
            listenerPortMenuItem.Text = GlobalStatic.port.ToString();
            try
            {
                if (MyHttpListener._listener != null)
                {
                    if (MyHttpListener._listener.IsListening)
                    {
                        startMenuItem.Enabled = false;
                        stopMenuItem.Enabled = true;
                    }
                    else
                    {
                        startMenuItem.Enabled = true;
                        stopMenuItem.Enabled = false;
                    }
                }
                else
                {
                    startMenuItem.Enabled = true;
                    stopMenuItem.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "Set1 MenuItem Listner http://" + ex.Message.ToString() + Environment.NewLine + ex.GetType().ToString() + Environment.NewLine + ex.StackTrace.ToString());
                }
                catch
                {

                }
                MessageBox.Show(ex.Message);
                startMenuItem.Enabled = true;
                stopMenuItem.Enabled = false;
            }
            try
            {
                System.Data.DataTable dt = Database.Select("Select * From Dqr_Setting");
                string registerStatus = "NULL";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        if (dt.Rows[i][GlobalStatic.propertyNameName].ToString().Trim().ToLower() == GlobalStatic.propertyNameAutoStart.Trim().ToLower())
                        {
                            registerStatus = dt.Rows[i][GlobalStatic.propertyNameValue].ToString().Trim();
                        }
                    }
                    catch
                    {

                    }
                }
                if (registerStatus.Trim().ToLower() == GlobalStatic.autoStartActiveID)
                {
                    autoStartMenuItem.Checked = true;
                }
                else
                {
                    autoStartMenuItem.Checked = false;
                }
            }
            catch
            {
                autoStartMenuItem.Checked = false;
            }

            listenerPortMenuItem.Enabled = false;
        }
        /// <summary>
        /// A left press opens the settings form and a right press refreshes the menu state. Other
        /// buttons do nothing. Errors are only logged, with no message box.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void TrayIcon_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    // A modeless form that the user closes is disposed, so both the null and the
                    // IsDisposed checks are needed to reopen it after a close.
                    if (GlobalStatic.form1 == null)
                    {
                        GlobalStatic.form1 = new Form1();
                    }
                    if (GlobalStatic.form1.IsDisposed)
                    {
                        GlobalStatic.form1 = new Form1();
                    }
                    GlobalStatic.form1.Show();
                    // Focus brings an already open form forward; the Setting item path below only
                    // calls Show.
                    GlobalStatic.form1.Focus();
                }
                else if (e.Button == MouseButtons.Right)
                {
                    Set1();
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "TrayIcon_MouseClick " + ex.Message.ToString() + Environment.NewLine + ex.GetType().ToString() + Environment.NewLine + ex.StackTrace.ToString());

                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Opens the shared settings form, creating a new one when it has never been made or has
        /// been disposed, in the same way as a left press on the tray icon.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SettingMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (GlobalStatic.form1 == null)
                {
                    GlobalStatic.form1 = new Form1();
                }
                if (GlobalStatic.form1.IsDisposed)
                {
                    GlobalStatic.form1 = new Form1();
                }
                GlobalStatic.form1.Show();
            }
            catch (Exception ex)
            {
                try
                {
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "TrayIcon_MouseClick " + ex.Message.ToString() + Environment.NewLine + ex.GetType().ToString() + Environment.NewLine + ex.StackTrace.ToString());
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Shuts down in a fixed order: the two DisplayQr threads, then the HTTP listener, then the
        /// message loop. Each step has its own try so that a failure in one step does not skip the
        /// ones after it, and the outer catch swallows anything left.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExitMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    // The IsAlive check skips a thread that has already finished or was never
                    // started.
                    if (DisplayQr._cleanupThread != null)
                    {
                        if (DisplayQr._cleanupThread.IsAlive)
                        {
                            DisplayQr._cleanupThread.Abort();
                        }
                    }
                }
                catch (System.Threading.ThreadAbortException ex)
                {
                }
                catch (Exception ex)
                {

                }
                try
                {
                    if (DisplayQr._closeDialog != null)
                    {
                        if (DisplayQr._closeDialog.IsAlive)
                        {
                            DisplayQr._closeDialog.Abort();
                        }
                    }
                }
                catch (System.Threading.ThreadAbortException ex)
                {
                }
                catch (Exception ex)
                {

                }
                try
                {
                    // Passes false, whereas the Stop item passes true.
                    GlobalStatic.myHttpListener.Stop(false);
                }
                catch
                {

                }
                try
                {
                    // ExitThread ends the message loop of the calling thread, and Application.Exit
                    // then closes every form and loop.
                    Application.ExitThread();
                }
                catch (System.Threading.ThreadAbortException ex)
                {
                }
                catch (Exception ex)
                {

                }
                try
                {
                    Application.Exit();
                }
                catch (System.Threading.ThreadAbortException ex)
                {
                }
                catch (Exception ex)
                {

                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Empty handlers: nothing attaches them in this class, and a click on an item bound to
        /// them would do nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CentralTMSStopMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CentralTMSStartMenuItem_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Stops the listener, then reads IsListening again rather than assuming the stop worked,
        /// so a failed stop still leaves Stop enabled. The two catches log with the same label but
        /// handle separate steps.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StopMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                GlobalStatic.myHttpListener.Stop(true);
            }
            catch (Exception ex)
            {
                try
                {
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "stopmenuitem" + ex.Message.ToString() + Environment.NewLine + ex.GetType().ToString() + Environment.NewLine + ex.StackTrace.ToString());
                }
                catch
                {

                }
                MessageBox.Show(ex.Message);
            }
            try
            {
                if (MyHttpListener._listener != null)
                {
                    if (MyHttpListener._listener.IsListening)
                    {
                        startMenuItem.Enabled = false;
                        stopMenuItem.Enabled = true;
                    }
                    else
                    {
                        startMenuItem.Enabled = true;
                        stopMenuItem.Enabled = false;
                    }
                }
                else
                {
                    startMenuItem.Enabled = true;
                    stopMenuItem.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "stopmenuitem" + ex.Message.ToString() + Environment.NewLine + ex.GetType().ToString() + Environment.NewLine + ex.StackTrace.ToString());
                }
                catch
                {

                }
                MessageBox.Show(ex.Message);
                // Falls back to Start enabled when the listener state cannot be read.
                startMenuItem.Enabled = true;
                stopMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Empty voice handlers: none is attached in this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void VoiceQrMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void VoiceSuccessMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void VoicePendingMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void VoiceWelcomeMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void VoiceFailMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void VoiceCancelMenuItem_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Empty advertisement handlers: none is attached in this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AdvertisementQrMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AdvertisementPendingMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AdvertisementCancelMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AdvertisementWelcomeMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AdvertisementFailMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AdvertisementSuccessMenuItem_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Starts the listener, then sets Start and Stop from the real IsListening value. If
        /// starting fails, the error is shown and Start stays enabled so the user can retry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StartMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                GlobalStatic.myHttpListener.Start(true);
            }
            catch (Exception ex)
            {
                try
                {
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "startMenuItem" + ex.Message.ToString() + Environment.NewLine + ex.GetType().ToString() + Environment.NewLine + ex.StackTrace.ToString());
                }
                catch
                {

                }
                MessageBox.Show(ex.Message);
            }
            try
            {
                if (MyHttpListener._listener != null)
                {
                    if (MyHttpListener._listener.IsListening)
                    {
                        startMenuItem.Enabled = false;
                        stopMenuItem.Enabled = true;
                    }
                    else
                    {
                        startMenuItem.Enabled = true;
                        stopMenuItem.Enabled = false;
                    }
                }
                else
                {
                    startMenuItem.Enabled = true;
                    stopMenuItem.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "startMenuItem" + ex.Message.ToString() + Environment.NewLine + ex.GetType().ToString() + Environment.NewLine + ex.StackTrace.ToString());
                }
                catch
                {

                }
                MessageBox.Show(ex.Message);
                // Falls back to Start enabled when the listener state cannot be read.
                startMenuItem.Enabled = true;
                stopMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Empty loader handlers: none is attached in this class, so binding one to an item would
        /// make its click do nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DQRLoaderQrMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DQRLoaderSuccessMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DQRLoaderPendingMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DQRLoaderWelcomeMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DQRLoaderFailMenuItem_Click(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DQRLoaderCancelMenuItem_Click(object sender, EventArgs e)
        {
        }
    }
}
