/*
 * Renders a QR code and one line of text onto a white PNG from a JSON object of string fields,
 * writes the PNG under the device folder in GlobalStatic.mtpLocation, and then records the request
 * fields as a row through Database.InsertDQRTbl. Nothing is drawn or recorded when that folder is
 * missing. Any exception ends the request: its message becomes the result and is appended to the
 * log through Writer. When showMessage is set, the result is also shown in a message box that
 * closes itself, on a thread of its own.
 */
using Newtonsoft.Json;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Threading;

namespace QrDisplayAndroidFileTray
{
    /// <summary>
    /// Draws the QR picture that a client posts and writes it into the storage folder of the
    /// Android device that shows it (GlobalStatic.mtpLocation), then records the request.
    /// </summary>
    public class DisplayQr
    {
        public static Thread _cleanupThread;
        /// <summary>
        /// Holds the thread of the latest message box; each call with showMessage replaces it.
        /// </summary>
        public static Thread _closeDialog;

        /// <summary>
        /// Returns "success", or the reason the picture was not written.
        /// </summary>
        public static string ExecuteCommand(bool showMessage, string json)
        {
            string result;
            try
            {
                // Checking the folder first means a disconnected device leaves no file, no created
                // directory and no database row.
                if (GlobalStatic.mtpLocation == "" || Directory.Exists(GlobalStatic.mtpLocation) == false)
                {
                    result = "Android device is not connected: the device folder '" + GlobalStatic.mtpLocation + "' does not exist";
                }
                else
                {
                    // Input that is not JSON throws here, and the caught message (for example
                    // "Unexpected character ...") is returned as the result.
                    Dictionary<string, string> body = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                    // A missing key or a null value reads as "", and Convert.ToInt32("") throws
                    // FormatException, so every numeric field is in effect required.
                    Func<string, string> field = name => body.ContainsKey(name) && body[name] != null ? body[name] : "";

                    int imageWidth = Convert.ToInt32(field("imageWidth"));
                    int imageHeight = Convert.ToInt32(field("imageHeight"));
                    // The QR is a square as large as the shorter side allows; for a 300 x 400
                    // image, side is 300, imageX is 0 and imageY is (400 - 300) / 2 = 50.
                    int side = Math.Min(imageWidth, imageHeight);
                    int imageX = (imageWidth - side) / 2;
                    int imageY = (imageHeight - side) / 2;
                    // Only "true", in any letter case, keeps the centred position; any other
                    // value, including a missing field, takes the explicit positions.
                    if (field("center").ToLower() != "true")
                    {
                        imageX = Convert.ToInt32(field("imagePositionX"));
                        imageY = Convert.ToInt32(field("imagePositionY"));
                    }
                    // All GDI+ objects are disposed when the block ends, so the PNG must be saved
                    // inside it.
                    using (Bitmap picture = new Bitmap(imageWidth, imageHeight))
                    using (Graphics graphics = Graphics.FromImage(picture))
                    using (QRCodeGenerator generator = new QRCodeGenerator())
                    using (QRCodeData data = generator.CreateQrCode(field("qr"), QRCodeGenerator.ECCLevel.Q))
                    using (QRCode code = new QRCode(data))
                    using (Bitmap qrImage = code.GetGraphic(10))
                    using (Font font = new Font(field("fontFamily"), Convert.ToSingle(field("fontSize"), CultureInfo.InvariantCulture)))
                    using (SolidBrush brush = new SolidBrush(ColorTranslator.FromHtml(field("fontColor"))))
                    {
                        graphics.Clear(Color.White);
                        // Nearest-neighbour scaling keeps module edges hard; smoothing would blend
                        // black and white modules into grey at the edges.
                        graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                        graphics.DrawImage(qrImage, imageX, imageY, side, side);
                        // The text is drawn after the QR, so it lies on top wherever the two
                        // overlap.
                        graphics.DrawString(field("displayText"), font, brush, Convert.ToSingle(field("textPositionX"), CultureInfo.InvariantCulture), Convert.ToSingle(field("textPositionY"), CultureInfo.InvariantCulture));
                        // The folder is created and the file saved under
                        // GlobalStatic._sendDataLock, a lock held only around writing into the
                        // device folder in this file.
                        lock (GlobalStatic._sendDataLock)
                        {
                            string folder = Path.Combine(GlobalStatic.mtpLocation, field("filePath"));
                            // CreateDirectory does nothing when the folder already exists; an
                            // empty filePath leaves the file directly in the device folder.
                            Directory.CreateDirectory(folder);
                            picture.Save(Path.Combine(folder, field("fileName")), ImageFormat.Png);
                        }
                    }
                    // The row is written only after the save succeeds, with every value stored as
                    // the string received, a timestamp in the current culture's format, and eight
                    // trailing empty strings.
                    Database.InsertDQRTbl(DateTime.Now.ToString(), field("categoryName"), field("dqrName"), field("qr"), field("imageWidth")
                        , field("imageHeight"), field("center"), field("imagePositionX"), field("imagePositionY"), field("displayText")
                        , field("fontFamily"), field("fontColor"), field("fontSize"), field("textPositionX"), field("textPositionY")
                        , field("imageName"), field("fileName"), field("filePath"), "", "", "", "", "", "", "", "");
                    result = "success";
                }
            }
            catch (Exception ex)
            {
                // A failure while writing the log is swallowed so that it cannot replace the
                // original error as the result.
                try
                {
                    Writer.Write(Environment.NewLine + DateTime.Now + Environment.NewLine + "Error in DisplayQr.cs : " + ex.Message.ToString()
                    + Environment.NewLine + ex.GetType() + Environment.NewLine + ex.StackTrace.ToString());
                }
                catch { }
                result = ex.Message;
            }
            if (showMessage)
            {
                // Showing the box on a background thread lets the caller return at once; the box
                // closes after 3000 ms and does not keep the process alive.
                _closeDialog = new Thread(() => CustomAutoClosingMessageBox.Show(result, "Qr Display - Android File", 3000));
                _closeDialog.IsBackground = true;
                _closeDialog.Start();
            }
            return result;
        }
    }
}
