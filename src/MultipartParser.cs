/*
 * Splits a multipart/form-data body into named text fields and uploaded files. The constructor
 * buffers the whole stream, then Parse walks it delimiter by delimiter and reads each part's
 * header for a name and optional filename. It stores the bytes between the header's blank line and
 * the next delimiter: fields go to Parameters as UTF-8 text and files go to Files as raw bytes.
 * IndexOf does every byte search.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace QrDisplayAndroidFileTray
{
    public class MultipartParser
    {
        private bool _successful;
        private Dictionary<string, string> _params;
        private Dictionary<string, FileParameter> _files;

        /// <summary>
        /// Parsing finishes inside the constructor; a repeated field name makes Dictionary.Add
        /// throw, and that exception leaves the constructor.
        /// </summary>
        public MultipartParser(Stream stream, string boundary)
        {
            this.Parameters = new Dictionary<string, string>();
            this.Files = new Dictionary<string, FileParameter>();
            Parse(stream, boundary);
        }

        public bool Success
        {
            get{return this._successful;}
            private set{this._successful = value;}
        }

        public Dictionary<string, string> Parameters
        {
            get{return _params;}
            private set{_params = value;}
        }

        public Dictionary<string, FileParameter> Files
        {
            get{return _files;}
            private set{_files = value;}
        }

        private void Parse(Stream stream, string boundary)
        {
            // With boundary abc the delimiter is the five bytes --abc.
            byte[] boundaryBytes = Encoding.UTF8.GetBytes("--" + boundary);
            byte[] boundaryBytesEnd = Encoding.UTF8.GetBytes("--" + boundary + "--");

            using(var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                var input = ms.ToArray();

                int nextBoundaryStartIndex;
                for (int startIndex = 0; startIndex < input.Length; startIndex = nextBoundaryStartIndex)
                {
                    int boundaryIndex = IndexOf(input, boundaryBytes, startIndex);
                    if(boundaryIndex == -1)
                        break;

                    // Searching past the current delimiter keeps it from matching itself; with no
                    // later delimiter the part runs to the end of input.
                    nextBoundaryStartIndex = IndexOf(input, boundaryBytes, boundaryIndex + boundaryBytes.Length);
                    if (nextBoundaryStartIndex == -1)
                        nextBoundaryStartIndex = input.Length;

                    // Without a blank line ending the headers no further part can be read, so
                    // parsing stops.
                    var headerEndIndex = IndexOf(input, Encoding.UTF8.GetBytes("\r\n\r\n"), boundaryIndex);
                    if (headerEndIndex == -1)
                        break;

                    string header = Encoding.UTF8.GetString(input, boundaryIndex + boundaryBytes.Length, headerEndIndex - boundaryIndex - boundaryBytes.Length);

                    var contentDisposition = header.IndexOf("Content-Disposition");
                    if (contentDisposition == -1)
                        continue;
                    var nameStart = header.IndexOf("name=", contentDisposition);
                    if (nameStart == -1)
                        continue;
                    // Skips the six characters name=" so the name runs from here to the next
                    // quote; filename=" below is skipped the same way with ten.
                    nameStart += 6; // name=" 
                    var nameEnd = header.IndexOf("\"", nameStart);
                    if (nameEnd == -1)
                        continue;
                    string name = header.Substring(nameStart, nameEnd - nameStart);

                    //Is it a file?
                    var filenameStart = header.IndexOf("filename=", contentDisposition);
                    if (filenameStart != -1)
                    { 
                        filenameStart += 10; // filename" 
                        var filenameEnd = header.IndexOf("\"", filenameStart);
                        if (filenameEnd == -1)
                            continue;
                        string filename = header.Substring(filenameStart, filenameEnd - filenameStart);

                        int startIndexFile = headerEndIndex + 4;
                        // The length reduces to nextBoundaryStartIndex - startIndexFile - 2,
                        // dropping the CRLF before the next delimiter: content starting at 100
                        // with the delimiter at 150 gives 48 bytes.
                        byte[] fileData = new byte[nextBoundaryStartIndex - 4/*lines*/ - startIndexFile + 2/*the end*/];
                        Array.Copy(input, startIndexFile, fileData, 0, fileData.Length);
                        this.Files.Add(name, new FileParameter(filename, fileData));
                    }
                    else //parameter
                    {
                        int startIndexFile = headerEndIndex + 4;
                        // A text field's value likewise excludes those two bytes.
                        int endIndexFile = nextBoundaryStartIndex - 2;

                        string paramValue = Encoding.UTF8.GetString(input, startIndexFile, endIndexFile - startIndexFile);
                        this.Parameters.Add(name, paramValue);
                    }
                }
            }
            this.Success = true;
        }

        /// <summary>
        /// Returns the index where searchFor first fully matches at or after startIndex, or -1.
        /// matchIndex counts pattern bytes matched so far; on a mismatch it restarts at 1 when the
        /// current byte equals the pattern's first byte, otherwise at 0.
        /// </summary>
        private int IndexOf(byte[] searchWithin, byte[] searchFor, int startIndex)
        {
            int index = -1;
            int matchIndex = 0;

            for (int i = startIndex; i < searchWithin.Length; i++)
            {
                if(searchWithin[i] == searchFor[matchIndex])
                {
                    if (matchIndex == searchFor.Length - 1)
                    {
                        index = i - matchIndex;
                        break;
                    }
                    matchIndex++;
                }
                else if (searchWithin[i] == searchFor[0])
                {
                    matchIndex = 1;
                }
                else
                {
                    matchIndex = 0;
                }
            }
            return index;
        }
    }

    /// <summary>
    /// One uploaded file: the filename from its part header and its content bytes.
    /// </summary>
    public class FileParameter
    {
        public string FileName { get; set; }
        public byte[] Data { get; set; }
        public FileParameter(string filename, byte[] data)
        {
            this.FileName = filename;
            this.Data = data;
        }
    }
}
