using System.IO;
using System.Windows.Forms;

namespace QrDisplayAndroidFileTray
{
    /// <summary>
    /// Appends the errors that the catch blocks report to a log file beside the executable.
    /// </summary>
    public class Writer
    {
        public static string file = Path.Combine(Application.StartupPath, "QrDisplayAndroidFileTray.log");
        private static object _writeLock = new object();

        public static void Write(string text)
        {
            lock (_writeLock)
            {
                File.AppendAllText(file, text + System.Environment.NewLine);
            }
        }
    }
}
