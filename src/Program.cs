using System;
using System.Windows.Forms;

namespace QrDisplayAndroidFileTray
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Start();
            Application.Run();
            // A tray icon left to its finalizer crashes the process at exit under Mono.
            if (MyMenu.trayIcon != null)
            {
                MyMenu.trayIcon.Dispose();
            }
        }

        /// <summary>
        /// Everything Main does before the message loop: the database and its tables, the settings
        /// (which start the listener), the tray icon and its menu.
        /// </summary>
        public static void Start()
        {
            Database.createDatabase();
            createTables();
            Database.createTableParameterTbl();
            GlobalStatic.ReadParam();
            MyMenu.SetTrayIcon();
            MyMenu.Set();
            if (MyMenu.trayIcon != null)
            {
                MyMenu.trayIcon.ContextMenu = MyMenu.contextMenu;
            }
        }

        /// <summary>
        /// Creates the tables that the program reads and writes when they are missing, and their
        /// rows when those are missing; existing values are kept.
        /// </summary>
        public static void createTables()
        {
            Database.Select1("Create table if not exists DeviceSettings(Id INTEGER PRIMARY KEY, Name TEXT, Value TEXT)");
            Database.Select1("Create table if not exists StartupTask(Name TEXT, Value TEXT)");
            Database.Select1("Create view if not exists Dqr_Setting as Select Name, Value From StartupTask");
            Database.Select1("Create table if not exists DQRDataSavingTransaction(CreatedDateTime TEXT,CategoryName TEXT,DQRName TEXT,DisplayText TEXT,Qr TEXT," +
                "ImageWidth TEXT,ImageHeight TEXT,Center TEXT,ImagePositionX TEXT,ImagePositionY TEXT,FontFamily TEXT,FontColor TEXT,FontSize TEXT,TextPositionX TEXT,TextPositionY TEXT," +
                "ImageName TEXT,FileName TEXT,FilePath TEXT,ExtraField TEXT,ExtraField1 TEXT,ExtraField2 TEXT,ExtraField3 TEXT,ExtraField4 TEXT,ExtraField5 TEXT,ExtraField6 TEXT,ExtraField7 TEXT)");
            string insertDeviceSetting = "Insert into DeviceSettings (Name, Value) Select @s2, @s3 Where not exists (Select 1 From DeviceSettings Where Name = @s2)";
            Database.Select11(insertDeviceSetting, "port", "8080");
            Database.Select11(insertDeviceSetting, "mtplocation", "");
            Database.Select11("Insert into StartupTask (Name, Value) Select @s2, @s3 Where not exists (Select 1 From StartupTask Where Name = @s2)",
                GlobalStatic.propertyNameAutoStart, GlobalStatic.autoStartActiveID);
        }
    }
}
