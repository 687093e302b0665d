/*
 * Keeps process-wide settings and shared objects. ReadParam loads autoStart, port and mtpLocation
 * from DeviceSettings rows, where the second column holds a setting name and the third holds its
 * value. It then starts the shared listener, whose Start builds its prefix from port.
 */
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using QrDisplayAndroidFileTray.Model;
using System;
using System.Data;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.Windows.Forms;

namespace QrDisplayAndroidFileTray
{
    public class GlobalStatic
    {
        public static int usbdisplaysenddelaytimeafterconnect = 3000; //3 seconds
        public static object _sendDataLock = new object();
        public static MyHttpListener myHttpListener = new MyHttpListener();
        public static int port = 8080;
        public static bool autoStart = true;
        public static string mtpLocation = "";
        public static string propertyNameName = "Name";
        public static string propertyNameValue = "Value";
        public static string propertyNameAutoStart = "autostart";
        public static string autoStartActiveID = "1";
        public static Form1 form1 = new Form1();
        // Reads startup values from Database
        public static void ReadParam()
        {
            try
            {
                string portstr = "";
                DataTable dt = Database.Select("Select * From DeviceSettings;");
                // Names are compared trimmed and case-insensitively; a row that throws, such as
                // one with fewer than three columns, is skipped by the empty catch.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        if (dt.Rows[i][1].ToString().Trim().ToLower() == "autostart")
                        {
                            try
                            {
                                // Convert.ToBoolean accepts only true or false in any letter case,
                                // so a value like 1 throws and autoStart falls back to true.
                                autoStart = Convert.ToBoolean(dt.Rows[i][2].ToString().Trim());
                            }
                            catch
                            {
                                autoStart = true;
                            }
                        }
                        else if (dt.Rows[i][1].ToString().Trim().ToLower() == "port")
                        {
                            portstr = dt.Rows[i][2].ToString().Trim();
                        }
                        else if(dt.Rows[i][1].ToString().Trim().ToLower() == "mtplocation")
                        {
                            mtpLocation = dt.Rows[i][2].ToString().Trim();
                        }
                    }
                    catch { }
                }
                //converting port to int
                int pt;
                // Only a parseable port replaces the 8080 default and starts the listener; with
                // showError true, a start failure appears in a message box.
                if (int.TryParse(portstr, out pt))
                {
                    port = pt;
                    myHttpListener.Start(true);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // A failure reading the table is appended to the log through Writer, and a
                    // failure while logging is swallowed.
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine +
                                    "error: in reading param from database" + ex.Message.ToString() + Environment.NewLine +
                                    ex.GetType() + Environment.NewLine +
                                    ex.StackTrace.ToString());
                }
                catch { }
            }
        }
    }
}
