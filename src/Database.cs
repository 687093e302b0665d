/*
 * Stores and reads data in one SQLite file kept in the folder the executable started from; the
 * static constructor builds its path and connection string once. Each method opens its own
 * connection from connectionString, runs one command, and closes it again. On failure the methods
 * do not throw: most write the exception through Writer.Write, and each returns a fallback
 * instead, such as an empty or partly filled table, false, -12 or -1. Callers pass whole SQL
 * strings, and the parameterised overloads bind fixed names (@name, @s1 to @s3, @p1 to @p26), so
 * the SQL they pass must use exactly those names.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace QrDisplayAndroidFileTray
{
    public class Database
    {
        /// <summary>
        /// Every method opens a new connection from this value, so reassigning it sends all later
        /// calls to another database.
        /// </summary>
        public static string connectionString;
        /// <summary>
        /// Holds the same path as the connection string without the Data Source prefix;
        /// createDatabase builds the path again instead of reading this field.
        /// </summary>
        public static string file;

        /// <summary>
        /// Application.StartupPath is the executable's folder, so moving or starting the program
        /// from elsewhere points it at a different database file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Database()
        {
            connectionString = "Data Source=" + System.Windows.Forms.Application.StartupPath + "\\QrGeneratorParameter.sqlite";
            file = System.Windows.Forms.Application.StartupPath + "\\QrGeneratorParameter.sqlite";
        }

        /// <summary>
        /// Creates an empty database file only when none exists, so calling it on every start keeps
        /// existing data; a failure to create it is logged and not rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void createDatabase()
        {
            try
            {
                if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\QrGeneratorParameter.sqlite") == false)
                {
                    SQLiteConnection.CreateFile(System.Windows.Forms.Application.StartupPath + "\\QrGeneratorParameter.sqlite");
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // Each log entry is a newline, timestamp, message, exception type and stack
                    // trace; the inner catch keeps a failing Writer from escaping the handler.
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "Error in Database.cs : " + ex.Message.ToString()
                    + Environment.NewLine + ex.GetType() + Environment.NewLine + ex.StackTrace.ToString());
                }
                catch { }

            }
        }

        /// <summary>
        /// Returns true when sqlite_master lists a table whose name equals dbName, ignoring ASCII
        /// case, so "parameter" matches a table created as "Parameter"; on error it returns false
        /// unless the count was already read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool checkTableIsExist(string dbName)
        {
            SQLiteConnection myConnection = new SQLiteConnection(connectionString);
            int result = 0;
            try
            {
                using (System.Data.SQLite.SQLiteCommand myCommand = new SQLiteCommand("Select count(*) from sqlite_master where type = 'table' " +
                "and name = @name COLLATE NOCASE", myConnection))
                {
                    // Binding the name as a parameter keeps dbName out of the SQL text, so quotes
                    // in it cannot break the query.
                    myCommand.Parameters.Add("@name", System.Data.DbType.String).Value = dbName;
                    myConnection.Open();
                    result = System.Convert.ToInt32(myCommand.ExecuteScalar());
                    myConnection.Close();
                    return result > 0;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "Error in 'checkTableIsExist' Database.cs : " + ex.Message.ToString()
                    + Environment.NewLine + ex.GetType() + Environment.NewLine + ex.StackTrace.ToString());
                }
                catch { }
                try
                {
                    myConnection.Close();
                }
                catch { }

                // result is still 0 here unless the failure came after ExecuteScalar, so an error
                // almost always reports that the table is absent.
                return result > 0;
            }
        }

        /// <summary>
        /// Runs the caller's SQL exactly as given and returns its rows in a new DataTable; on error
        /// the table comes back empty or as far as Fill got, so callers cannot tell failure from no
        /// rows except through the log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataTable Select(string s)
        {
            SQLiteConnection myConnection = new SQLiteConnection(connectionString);
            DataTable m_dt = new DataTable();
            try
            {
                // A null s throws here, inside the try, and so yields an empty table.
                using (System.Data.SQLite.SQLiteCommand cmd = new SQLiteCommand(s.ToString(), myConnection))
                {
                    myConnection.Open();
                    new System.Data.SQLite.SQLiteDataAdapter { SelectCommand = cmd }.Fill(m_dt);

                    myConnection.Close();
                }

                return m_dt;
            }
            catch (Exception ex)
            {
                try
                {
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "Error in 'Select Method' Database.cs : " + ex.Message.ToString()
                    + Environment.NewLine + ex.GetType() + Environment.NewLine + ex.StackTrace.ToString());
                }
                catch { }
                try
                {
                    myConnection.Close();
                }
                catch { }

                return m_dt;
            }
            finally
            {
                // Closes once more on every path; ADO.NET allows Close on an already closed
                // connection, so the earlier closes do no harm.
                try
                {
                    myConnection.Close();
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs SQL for its side effects only; the affected row count is dropped and failures are
        /// only logged, so the caller gets no sign of either.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Select1(string s1)
        {
            SQLiteConnection myConnection = new SQLiteConnection(connectionString);

            try
            {
                using (System.Data.SQLite.SQLiteCommand cmd = new SQLiteCommand(s1.ToString(), myConnection))
                {
                    myConnection.Open();
                    cmd.ExecuteNonQuery();
                    myConnection.Close();
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "Error in Select1 Method 'Database.cs': " + ex.Message.ToString()
                    + Environment.NewLine + ex.GetType() + Environment.NewLine + ex.StackTrace.ToString());
                }
                catch { }
                try
                {
                    myConnection.Close();
                }
                catch { }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Select1(string s1, string s2, string s3)
        {
            int result = 0;

            System.Data.SQLite.SQLiteConnection myConnection = new SQLiteConnection(connectionString);

            try
            {
                using (System.Data.SQLite.SQLiteCommand cmd = new SQLiteCommand(s1.ToString(), myConnection))
                {
                    // Opening before adding parameters is fine, because the values are only read
                    // when ExecuteNonQuery runs.
                    myConnection.Open();

                    cmd.Parameters.Add("@s2", System.Data.DbType.String).Value = s2.ToLower();
                    cmd.Parameters.Add("@s3", System.Data.DbType.String).Value = s3.ToString();

                    result = cmd.ExecuteNonQuery();
                    myConnection.Close();
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "Error in Select1 Method 'Database.cs': " + ex.Message.ToString()
                    + Environment.NewLine + ex.GetType() + Environment.NewLine + ex.StackTrace.ToString());
                }
                catch { }
                try
                {
                    myConnection.Close();
                }
                catch { }
                // A result of 0 means the command ran but matched nothing, while -12 means it
                // failed, including when s1, s2 or s3 is null.
                return -12;
            }

            return result;
        }

        /// <summary>
        /// Works like the three-argument Select1, but binds s2 without lowercasing and writes
        /// nothing to the log, so a failure shows only as the -12 return value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Select11(string s1, string s2, string s3)
        {
            int result = 0;

            System.Data.SQLite.SQLiteConnection myConnection = new SQLiteConnection(connectionString);

            try
            {
                using (System.Data.SQLite.SQLiteCommand cmd = new SQLiteCommand(s1.ToString(), myConnection))
                {
                    myConnection.Open();
                                       
                    cmd.Parameters.Add("@s2", System.Data.DbType.String).Value = s2.ToString();
                    cmd.Parameters.Add("@s3", System.Data.DbType.String).Value = s3.ToString();

                    result = cmd.ExecuteNonQuery();
                    myConnection.Close();
                }
            }
            catch (Exception)
            {
                try
                {
                    myConnection.Close();
                }
                catch { }
                return -12;
            }

            return result;
        }

        /// <summary>
        /// Only updates rows of Parameter0106 that already exist under each Name, because UPDATE
        /// adds no rows; the return values are ignored, and each call has its own try so one
        /// failure does not skip the next.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InsertParam()
        {

            try
            {
                // In this SQL @s2 is the new Status and @s3 the Name, so Status becomes "G" where
                // Name is "APPValidityDays".
                Select11("Update Parameter0106 set Status = @s2 where Name = @s3", "G", "APPValidityDays");                 
            }
            catch { }

            try
            {
                // Here the roles swap: @s2 carries the Name "IgnoredAppName" and @s3 the
                // comma-separated list stored as its Status.
                Select11("Update Parameter0106 set Status = @s3 where Name = @s2", "IgnoredAppName", "Facebook,Youtube,Pa Vision,Facebook Messenger,Speedtest by Ookla,face api,Facebook Messenger Garena,Online Speed Test,Speed Test,Meter - Net Speed Monitor,Speedcheck,Youtube Music,Downloader for youtube music player,Downloader youtube playlist music player,Speedy Internet: Net Speed Meter & Speed Test"); 
            }
            catch { }

            try
            {
                // Sets the Status of "SearchFileText" to an empty string.
                Select11("Update Parameter0106 set Status = @s3 where Name = @s2", "SearchFileText", "");
            }
            catch { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataTable Select(string s, string s1, string s2)
        {
            System.Data.SQLite.SQLiteConnection myConnection = new SQLiteConnection(connectionString);
            DataTable m_dt = new DataTable();
            try
            {
                using (System.Data.SQLite.SQLiteCommand cmd = new SQLiteCommand(s.ToString(), myConnection))
                {
                    // A null s1 or s2 throws here before the connection opens, so the catch
                    // returns the still empty table.
                    cmd.Parameters.Add("@s1", System.Data.DbType.String).Value = s1.ToString();
                    cmd.Parameters.Add("@s2", System.Data.DbType.String).Value = s2.ToString();

                    myConnection.Open();
                    new System.Data.SQLite.SQLiteDataAdapter { SelectCommand = cmd }.Fill(m_dt);

                    myConnection.Close();
                }

                return m_dt;
            }
            catch (Exception ex)
            {
                try
                {
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "Error in 'Select Method' Database.cs : " + ex.Message.ToString()
                    + Environment.NewLine + ex.GetType() + Environment.NewLine + ex.StackTrace.ToString());
                }
                catch { }
                try
                {
                    myConnection.Close();
                }
                catch { }

                return m_dt;
            }
            finally
            {
                try
                {
                    myConnection.Close();
                }
                catch { }
            }
        }

        /// <summary>
        /// Creates the Parameter table with thirteen TEXT columns and no key or constraint, but
        /// only when checkTableIsExist finds no such name in any case. Because that check returns
        /// false on errors, a failed check still leads to the CREATE, whose own failure is only
        /// logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void createTableParameterTbl()
        {

            if (checkTableIsExist("parameter") == false)
            {
                System.Data.SQLite.SQLiteConnection myConnection = new SQLiteConnection(connectionString);

                try
                {
                    using (System.Data.SQLite.SQLiteCommand cmd = new SQLiteCommand("Create table Parameter(DataMasterUpdateDate TEXT,InternetConnectivityStatus TEXT,DataTransferStatus TEXT,QrDataSavingDbUpdateDate TEXT,ActionLogDbUpdateDate TEXT," +
                         "ExtraField TEXT,ExtraField1 TEXT,ExtraField2 TEXT,ExtraField3 TEXT,ExtraField4 TEXT,ExtraField5 TEXT,ExtraField6 TEXT,ExtraField7 TEXT)", myConnection))
                    {
                        myConnection.Open();
                        cmd.ExecuteNonQuery();
                        myConnection.Close();
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "Error in CreateParameterTbl Method 'Database.cs': " + ex.Message.ToString()
                        + Environment.NewLine + ex.GetType() + Environment.NewLine + ex.StackTrace.ToString());
                    }
                    catch { }
                    try
                    {
                        myConnection.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Inserts one row of twenty-six text values into DQRDataSavingTransaction and returns the
        /// affected count, 1 for the single inserted row, or -1 on any error; a null argument also
        /// gives -1, because every value goes through ToString.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int InsertDQRTbl(string createDate, string categoryName, string dqrName, string qr, string imageWidth
            , string imageHeight, string center, string imagePositionX, string imagePositionY, string displayText
            , string fontFamily, string fontColor, string fontSize, string textPositionX, string textPositionY
            , string imageName, string fileName, string filePath
            , string extraField, string extraField1, string extraField2, string extraField3, string extraField4, string extraField5
            , string extraField6, string extraField7)
        {
            System.Data.SQLite.SQLiteConnection myConnection = new SQLiteConnection(connectionString);

            try
            {
                using (System.Data.SQLite.SQLiteCommand cmd = new SQLiteCommand("Insert into DQRDataSavingTransaction (CreatedDateTime,CategoryName,DQRName,DisplayText,Qr," +
                       "ImageWidth,ImageHeight,Center,ImagePositionX,ImagePositionY,FontFamily,FontColor,FontSize,TextPositionX,TextPositionY,ImageName,FileName,FilePath," +
                       "ExtraField,ExtraField1,ExtraField2,ExtraField3,ExtraField4,ExtraField5,ExtraField6,ExtraField7) values (@p1,@p2,@p3,@p4" +
                       ",@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20,@p21,@p22,@p23,@p24,@p25,@p26)", myConnection))
                {
                    myConnection.Open();

                    // Parameter numbers follow the SQL column list, not the method's arguments:
                    // displayText is @p4 and qr is @p5, though qr comes first in the signature, so
                    // keep both lists in step when adding columns.
                    cmd.Parameters.Add("@p1", System.Data.DbType.String).Value = createDate.ToString();
                    cmd.Parameters.Add("@p2", System.Data.DbType.String).Value = categoryName.ToString();
                    cmd.Parameters.Add("@p3", System.Data.DbType.String).Value = dqrName.ToString();
                    cmd.Parameters.Add("@p4", System.Data.DbType.String).Value = displayText.ToString();
                    cmd.Parameters.Add("@p5", System.Data.DbType.String).Value = qr.ToString();

                    cmd.Parameters.Add("@p6", System.Data.DbType.String).Value = imageWidth.ToString();
                    cmd.Parameters.Add("@p7", System.Data.DbType.String).Value = imageHeight.ToString();
                    cmd.Parameters.Add("@p8", System.Data.DbType.String).Value = center.ToString();
                    cmd.Parameters.Add("@p9", System.Data.DbType.String).Value = imagePositionX.ToString();
                    cmd.Parameters.Add("@p10", System.Data.DbType.String).Value = imagePositionY.ToString();
                    cmd.Parameters.Add("@p11", System.Data.DbType.String).Value = fontFamily.ToString();
                    cmd.Parameters.Add("@p12", System.Data.DbType.String).Value = fontColor.ToString();
                    cmd.Parameters.Add("@p13", System.Data.DbType.String).Value = fontSize.ToString();
                    cmd.Parameters.Add("@p14", System.Data.DbType.String).Value = textPositionX.ToString();
                    cmd.Parameters.Add("@p15", System.Data.DbType.String).Value = textPositionY.ToString();
                    cmd.Parameters.Add("@p16", System.Data.DbType.String).Value = imageName.ToString();
                    cmd.Parameters.Add("@p17", System.Data.DbType.String).Value = fileName.ToString();
                    cmd.Parameters.Add("@p18", System.Data.DbType.String).Value = filePath.ToString();
                    cmd.Parameters.Add("@p19", System.Data.DbType.String).Value = extraField.ToString();
                    cmd.Parameters.Add("@p20", System.Data.DbType.String).Value = extraField1.ToString();
                    cmd.Parameters.Add("@p21", System.Data.DbType.String).Value = extraField2.ToString();
                    cmd.Parameters.Add("@p22", System.Data.DbType.String).Value = extraField3.ToString();
                    cmd.Parameters.Add("@p23", System.Data.DbType.String).Value = extraField4.ToString();
                    cmd.Parameters.Add("@p24", System.Data.DbType.String).Value = extraField5.ToString();
                    cmd.Parameters.Add("@p25", System.Data.DbType.String).Value = extraField6.ToString();
                    cmd.Parameters.Add("@p26", System.Data.DbType.String).Value = extraField7.ToString();
                    
                    // Every value is bound as DbType.String, so numbers such as image width or
                    // font size are stored as text and come back as strings.
                    int res = cmd.ExecuteNonQuery();
                    myConnection.Close();

                    return res;
                }
            }
            catch (Exception ex)
            {
                // This handler closes the connection before logging, the reverse of the others;
                // both steps sit in their own try, so neither can throw out of the catch.
                try
                {
                    myConnection.Close();
                }
                catch { }

                try
                {
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "Error in InsertDQRTbl Method 'Database.cs': " + ex.Message.ToString()
                    + Environment.NewLine + ex.GetType() + Environment.NewLine + ex.StackTrace.ToString());
                }
                catch { }
                // The -1 here differs from the -12 used by Select1 and Select11, so each caller
                // must check for its own failure value.
                return -1;
            }
        }
    }
}
