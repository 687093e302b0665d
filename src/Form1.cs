using System;
using System.Windows.Forms;

namespace QrDisplayAndroidFileTray
{
    /// <summary>
    /// The settings window: the listener's port and the Android device folder, both kept in
    /// DeviceSettings.
    /// </summary>
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            portTextBox.Text = GlobalStatic.port.ToString();
            mtpLocationTextBox.Text = GlobalStatic.mtpLocation;
        }

        /// <summary>
        /// Stores both values, then restarts the listener through ReadParam, which reloads them.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            int port;
            if (int.TryParse(portTextBox.Text.Trim(), out port) == false)
            {
                MessageBox.Show("The port must be a whole number.");
                return;
            }
            string updateDeviceSetting = "Update DeviceSettings set Value = @s3 where Name = @s2";
            Database.Select11(updateDeviceSetting, "port", port.ToString());
            Database.Select11(updateDeviceSetting, "mtplocation", mtpLocationTextBox.Text.Trim());
            GlobalStatic.myHttpListener.Stop(false);
            GlobalStatic.ReadParam();
            Close();
        }
    }
}
