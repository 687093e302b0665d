/*
 * Posts display requests to the running listener and checks what reaches the device folder, the
 * transaction table and the log.
 */
using System.Drawing;
using System.IO;
using Xunit;
using ZXing;

namespace QrDisplayAndroidFileTray.Tests
{
    public class DisplayQrTests
    {
        /// <summary>
        /// A 300 x 400 centred image, so the QR is drawn 300 pixels square at (0, 50) with the text
        /// at (10, 10).
        /// </summary>
        private const string Request = "{\"categoryName\":\"Payment\",\"dqrName\":\"Till 1\",\"qr\":\"https://shop.example/pay?amount=120.50\"," +
            "\"imageWidth\":\"300\",\"imageHeight\":\"400\",\"center\":\"true\",\"imagePositionX\":\"0\",\"imagePositionY\":\"0\"," +
            "\"displayText\":\"Pay 120.50\",\"fontFamily\":\"DejaVu Sans\",\"fontColor\":\"#1a1a1a\",\"fontSize\":\"16\"," +
            "\"textPositionX\":\"10\",\"textPositionY\":\"10\",\"imageName\":\"qr\",\"fileName\":\"qr.png\",\"filePath\":\"DCIM\"}";

        /// <summary>
        /// Each test gets a fresh random folder, so a file left by an earlier run cannot satisfy
        /// the assertions.
        /// </summary>
        private static string NewDeviceFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void PostedQrIsDrawnIntoTheDeviceFolderAndRecorded()
        {
            App.Start();
            GlobalStatic.mtpLocation = NewDeviceFolder();
            // The row count is taken first because the database is shared with other tests and
            // runs.
            int rows = Database.Select("Select * From DQRDataSavingTransaction").Rows.Count;

            Assert.Contains("\"message\": \"success\"", App.Post("displayqr", Request));

            using (Bitmap picture = new Bitmap(Path.Combine(GlobalStatic.mtpLocation, "DCIM", "qr.png")))
            {
                Assert.Equal(new Size(300, 400), picture.Size);
                // Decoding with ZXing shows that the scaled QR is still readable.
                Assert.Equal("https://shop.example/pay?amount=120.50", new BarcodeReader().Decode(picture).Text);
            }
            Assert.Equal(rows + 1, Database.Select("Select * From DQRDataSavingTransaction").Rows.Count);
        }

        [Fact]
        public void NoDeviceFolderWritesNothing()
        {
            App.Start();
            // This path is never created, so it plays a disconnected device.
            GlobalStatic.mtpLocation = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            string answer = App.Post("displayqr", Request);

            Assert.Contains("\"status\": false", answer);
            Assert.Contains("not connected", answer);
            Assert.False(Directory.Exists(GlobalStatic.mtpLocation));
        }

        [Fact]
        public void BadRequestsAreRefusedWithTheReason()
        {
            App.Start();
            GlobalStatic.mtpLocation = NewDeviceFolder();

            // An empty body and a GET are refused by the listener before any drawing starts.
            Assert.Contains("\"message\": \"null file\"", App.Post("displayqr", ""));
            Assert.Contains("\"message\": \"wrong http method\"", App.Get("displayqr", GlobalStatic.port));
            string answer = App.Post("displayqr", "not json");
            Assert.Contains("\"status\": false", answer);
            Assert.Contains("Unexpected character", answer);
            // The parse error also reaches the log file through the catch block.
            Assert.Contains("Unexpected character", File.ReadAllText(Writer.file));
            Assert.Empty(Directory.GetFileSystemEntries(GlobalStatic.mtpLocation));
        }
    }
}
