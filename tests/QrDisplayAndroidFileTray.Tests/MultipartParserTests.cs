/*
 * Parses a two-part multipart body and checks that both the form field and the uploaded file come
 * back.
 */
using System.IO;
using System.Text;
using Xunit;

namespace QrDisplayAndroidFileTray.Tests
{
    public class MultipartParserTests
    {
        [Fact]
        public void TextFieldAndFileOfAnOrdinaryUploadAreBothRead()
        {
            // Parts are separated by "--" plus the boundary and end with "--XyZ--", all with CRLF
            // line ends; the parser is given the boundary without the dashes.
            string body = "--XyZ\r\n" +
                "Content-Disposition: form-data; name=\"note\"\r\n\r\n" +
                "hello\r\n" +
                "--XyZ\r\n" +
                "Content-Disposition: form-data; name=\"upload\"; filename=\"a.txt\"\r\n" +
                "Content-Type: text/plain\r\n\r\n" +
                "file body\r\n" +
                "--XyZ--\r\n";

            MultipartParser parser = new MultipartParser(new MemoryStream(Encoding.UTF8.GetBytes(body)), "XyZ");

            Assert.Equal("hello", parser.Parameters["note"]);
            Assert.Equal("a.txt", parser.Files["upload"].FileName);
            Assert.Equal("file body", Encoding.UTF8.GetString(parser.Files["upload"].Data));
        }
    }
}
