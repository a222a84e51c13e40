/*
 * Drives HttpProxy.DoRequest through one request and reply per call with a LoopbackDevice over a
 * TcpStream, or with a file or a null connection. Each test checks the result code, the parsed
 * headers, ResponseData or the exception messages that the proxy keeps.
 */
using System.IO;
using System.Text;
using Com.HP.App.HPToolkit.HPProxy;
using Com.HP.App.HPToolkit.HPStreams;
using Xunit;

namespace Com.HP.App.HPToolkit.Tests
{
    public class HttpProxyTests
    {
        /// <summary>
        /// The trailing blank line is what lets the device, with no fixed length, tell that the
        /// request is complete.
        /// </summary>
        private const string Get = "GET /index.html HTTP/1.1\r\nHOST:localhost\r\n\r\n";

        /// <summary>
        /// One exchange over a TcpStream with a device that gives the reply.
        /// </summary>
        private static HttpProxyReturnValue Exchange(HttpProxy proxy, string reply, string request = Get)
        {
            using LoopbackDevice device = new LoopbackDevice(reply);
            // The -1 is the same value the example program passes when it opens a TcpStream.
            TcpStream connection = new TcpStream("127.0.0.1", device.Port, -1);
            HttpProxyReturnValue result = proxy.DoRequest(connection, request);
            // Closing before reading Received lets the device's drain loop end, so that Result
            // does not block forever.
            connection.Close();
            // This checks that the proxy sent the request to the device byte for byte.
            Assert.Equal(request, device.Received.Result);
            return result;
        }

        private static string Body(HttpProxy proxy)
        {
            return Encoding.UTF8.GetString(proxy.ResponseData);
        }

        [Fact]
        public void ContentLengthBodyIsRead()
        {
            HttpProxy proxy = new HttpProxy();

            // The Content-Length of 5 matches "hello" exactly.
            Assert.Equal(HttpProxyReturnValue.Success, Exchange(proxy, "HTTP/1.1 200 OK\r\nContent-Length: 5\r\n\r\nhello"));
            Assert.Equal("200", proxy.Response.ResponseCode);
            Assert.Equal("hello", Body(proxy));
        }

        [Fact]
        public void BodyThatEndsEarlyIsAReadException()
        {
            HttpProxy proxy = new HttpProxy();

            // The reply declares 10 body bytes but sends 5 before the device closes, so the read
            // fails.
            Assert.Equal(HttpProxyReturnValue.ReadException, Exchange(proxy, "HTTP/1.1 200 OK\r\nContent-Length: 10\r\n\r\nshort"));
            Assert.NotNull(proxy.ReadExceptionMsg);
            // The same proxy is reused. This chunked reply lacks the closing zero-size chunk, so
            // the read also fails.
            Assert.Equal(HttpProxyReturnValue.ReadException, Exchange(proxy, "HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\n\r\n5\r\nhello\r\n"));
        }

        [Fact]
        public void ChunkedBodyIsJoined()
        {
            HttpProxy proxy = new HttpProxy();

            // The chunk sizes are hex: 5 is "hello", 1 is ",", and C, which is 12, is " chunked
            // end" with its leading space.
            string reply = "HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\n\r\n5\r\nhello\r\n1\r\n,\r\nC\r\n chunked end\r\n0\r\n\r\n";
            Assert.Equal(HttpProxyReturnValue.Success, Exchange(proxy, reply));
            Assert.Equal("hello, chunked end", Body(proxy));
        }

        [Fact]
        public void HeadReadsNoBody()
        {
            HttpProxy proxy = new HttpProxy();

            string reply = "HTTP/1.1 200 OK\r\nContent-Length: 5\r\n\r\n";
            // For a HEAD request the proxy reads no body, even though the reply declares a
            // Content-Length of 5.
            Assert.Equal(HttpProxyReturnValue.Success, Exchange(proxy, reply, "HEAD / HTTP/1.1\r\n\r\n"));
            Assert.Equal("5", proxy.Response.GetHeaderValue("CONTENT-LENGTH"));
            // Instead of a body, ResponseData holds this fixed text.
            Assert.Equal("HEAD request, no content", Body(proxy));
        }

        [Fact]
        public void ConnectionCloseGivesSuccessClose()
        {
            HttpProxy proxy = new HttpProxy();

            string reply = "HTTP/1.1 200 OK\r\nConnection: close\r\nContent-Length: 2\r\n\r\nok";
            // "Connection: close" turns Success into SuccessClose while the body is still read.
            Assert.Equal(HttpProxyReturnValue.SuccessClose, Exchange(proxy, reply));
            Assert.Equal("ok", Body(proxy));
        }

        [Fact]
        public void LocationIsKept()
        {
            HttpProxy proxy = new HttpProxy();

            Exchange(proxy, "HTTP/1.1 302 Found\r\nLocation: http://127.0.0.1/new\r\nContent-Length: 0\r\n\r\n");
            // Location returns the header's value with its scheme and colons intact.
            Assert.Equal("http://127.0.0.1/new", proxy.Location);
        }

        [Fact]
        public void FileStreamOnlyHasItsResponseRead()
        {
            string saved = "HTTP/1.1 200 OK\r\nContent-Length: 4\r\n\r\nsave";
            string path = Path.GetTempFileName();
            File.WriteAllText(path, saved);
            HttpProxy proxy = new HttpProxy();

            // The file is opened read-only, so DoRequest can only read the saved response from it.
            using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read))
                Assert.Equal(HttpProxyReturnValue.Success, proxy.DoRequest(file, Get));
            Assert.Equal("save", Body(proxy));
            // RawResponse keeps the whole reply text, status line and headers included.
            Assert.Equal(saved, proxy.RawResponse);
            // The file is unchanged, so no request was written into it.
            Assert.Equal(saved, File.ReadAllText(path));
            File.Delete(path);
        }

        [Fact]
        public void NullConnectionIsAWriteException()
        {
            HttpProxy proxy = new HttpProxy();

            // A null connection is reported through the write path and the read step is never
            // reached.
            Assert.Equal(HttpProxyReturnValue.WriteException, proxy.DoRequest(null, Get));
            Assert.StartsWith("Write exception occurred:", proxy.WriteExceptionMsg);
            Assert.Null(proxy.ReadExceptionMsg);
        }
    }
}
