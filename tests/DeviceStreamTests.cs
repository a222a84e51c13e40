/*
 * Runs each HP device stream kind against a LoopbackDevice over 127.0.0.1. The theories take their
 * kind names from Kinds and build the stream through Open. The tests cover offset-aware reads and
 * writes, HttpProxy exchanges over a device stream, and a read that gets nothing. They also cover
 * a device that resets, which makes a stream read throw and makes HttpProxy report ReadException
 * or WriteException.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Com.HP.App.HPToolkit.HPProxy;
using Com.HP.App.HPToolkit.HPStreams;
using Xunit;

namespace Com.HP.App.HPToolkit.Tests
{
    /// <summary>
    /// The USB and Dot4 streams over the driver stand-in, with a LoopbackDevice as the device.
    /// Each driver holds one channel, so these tests run one at a time.
    /// </summary>
    [Collection("Device drivers")]
    public class DeviceStreamTests
    {
        /// <summary>
        /// Each theory using this list runs once per name, so five times.
        /// </summary>
        public static readonly TheoryData<string> Kinds = new TheoryData<string> { "Composite", "Composite64", "Legacy", "Marvel", "Dot4" };

        /// <summary>
        /// Any name that does not match a composite kind, not only "Dot4", falls through to a
        /// Dot4Stream.
        /// </summary>
        public static HPStream Open(string kind, int port)
        {
            // The composite streams take one "host:port" string, while Dot4Stream takes the host
            // and port apart.
            string address = "127.0.0.1:" + port;
            switch (kind)
            {
                case "Composite": return new CompositeStream(address);
                case "Composite64": return new CompositeStream64(address);
                case "Legacy": return new LegacyCompositeStream(address);
                case "Marvel": return new MarvelCompositeStream(address);
                default: return new Dot4Stream("127.0.0.1", port, "PRINT", true);
            }
        }

        [Theory]
        [MemberData(nameof(Kinds))]
        public async Task StreamWritesReadsAndCloses(string kind)
        {
            using LoopbackDevice device = new LoopbackDevice("pong", 4);
            HPStream stream = Open(kind, device.Port);

            // Offset 1 and count 4 send only "ping", and the device was made to expect exactly 4
            // bytes before it replies.
            stream.Write(Encoding.ASCII.GetBytes("xping"), 1, 4);
            byte[] reply = new byte[8];
            // Reading at offset 2 checks that the stream fills reply from there, leaving bytes 0
            // and 1 untouched.
            int count = stream.Read(reply, 2, 4);
            stream.Close();
            stream.Dispose();

            // Received is awaited only after Close, because the device drains until the client
            // closes.
            Assert.Equal("ping", await device.Received);
            Assert.Equal(4, count);
            Assert.Equal("pong", Encoding.ASCII.GetString(reply, 2, count));
        }

        [Fact]
        public async Task HttpProxyRunsOverACompositeStream()
        {
            // The request ends in a blank line, which is how a device with no fixed length knows
            // the request is whole.
            string request = "GET /DevMgmt/x.xml HTTP/1.1\r\n\r\n";
            using LoopbackDevice device = new LoopbackDevice("HTTP/1.1 200 OK\r\nContent-Length: 6\r\n\r\n<x/>\r\n");
            CompositeStream stream = new CompositeStream("127.0.0.1:" + device.Port);
            HttpProxy proxy = new HttpProxy();

            // The Content-Length of 6 covers "<x/>" plus its CRLF, so the whole body is read.
            Assert.Equal(HttpProxyReturnValue.Success, proxy.DoRequest(stream, request));
            stream.Close();
            Assert.Equal(request, await device.Received);
            Assert.Equal("<x/>\r\n", Encoding.UTF8.GetString(proxy.ResponseData));
        }

        [Theory]
        [MemberData(nameof(Kinds))]
        public void ReadByteWithNothingReadIsMinusOne(string kind)
        {
            using LoopbackDevice device = new LoopbackDevice("", 0);
            // A requestLength of 0 with an empty reply makes the device answer at once with
            // nothing and end its side.
            HPStream stream = Open(kind, device.Port);

            int value = stream.Read();
            stream.Close();

            // A one-byte read that finds the device's side ended returns -1 rather than throwing.
            Assert.Equal(-1, value);
        }

        [Theory]
        [MemberData(nameof(Kinds))]
        public void FailedDriverReadThrows(string kind)
        {
            using LoopbackDevice device = new LoopbackDevice("", 1, true);
            // The device waits for one byte and then resets the connection.
            HPStream stream = Open(kind, device.Port);
            // This single byte is what triggers the reset.
            stream.Write(new byte[1], 0, 1);

            // Assert.Throws needs the exact Exception type, not a subclass.
            Assert.Throws<Exception>(() => stream.Read(new byte[4], 0, 4));
            stream.Close();
        }

        [Fact]
        public void HttpProxyReportsAFailedDeviceReadAsReadException()
        {
            using LoopbackDevice device = new LoopbackDevice("", -1, true);
            // This device waits for the blank line and then resets, so the proxy's write goes
            // through and only its read fails.
            Dot4Stream stream = new Dot4Stream("127.0.0.1", device.Port, "PRINT", true);
            HttpProxy proxy = new HttpProxy();

            HttpProxyReturnValue result = proxy.DoRequest(stream, "GET / HTTP/1.1\r\n\r\n");
            stream.Close();

            Assert.Equal(HttpProxyReturnValue.ReadException, result);
            // The message names the Dot4 read that failed.
            Assert.Contains("Dot4Streams.Read()", proxy.ReadExceptionMsg);
        }

        [Fact]
        public void HttpProxyReportsAFailedDeviceWriteAsWriteException()
        {
            using LoopbackDevice device = new LoopbackDevice("", 1, true);
            CompositeStream stream = new CompositeStream("127.0.0.1:" + device.Port);
            // The write and the failed read leave the connection reset, so the proxy's later write
            // fails.
            stream.Write(new byte[1], 0, 1);
            Assert.Throws<Exception>(() => stream.Read(new byte[1], 0, 1));
            HttpProxy proxy = new HttpProxy();
            bool? written = null;
            // The ??= keeps only the first DataWrite event's Success value.
            proxy.DataWrite += (sender, e) => written ??= e.Success;

            HttpProxyReturnValue result = proxy.DoRequest(stream, "GET / HTTP/1.1\r\n\r\n");
            stream.Close();

            Assert.Equal(HttpProxyReturnValue.WriteException, result);
            Assert.Contains("CompositeStreams.WriteBulk()", proxy.WriteExceptionMsg);
            // The first write event reports failure, not just the overall result.
            Assert.False(written);
        }

        [Fact]
        public void CompositeStreamWhereNothingListensThrows()
        {
            // ClosedPort frees its port right away, so the connect is refused and the constructor
            // throws.
            Exception e = Assert.Throws<Exception>(() => new CompositeStream("127.0.0.1:" + LoopbackDevice.ClosedPort()));
            Assert.StartsWith("CompositeStreams constructor, could not connect:", e.Message);
        }
    }
}
