/*
 * Checks TcpStream on a refused connect, on single-byte reads up to end of stream and on closing
 * twice.
 */
using System;
using Com.HP.App.HPToolkit.HPStreams;
using Xunit;

namespace Com.HP.App.HPToolkit.Tests
{
    public class TcpStreamTests
    {
        [Fact]
        public void ConnectingWhereNothingListensThrows()
        {
            // ThrowsAny allows any exception type; here a 2000 timeout is passed instead of -1.
            Assert.ThrowsAny<Exception>(() => new TcpStream("127.0.0.1", LoopbackDevice.ClosedPort(), 2000));
        }

        [Fact]
        public void ReadByteAtEndOfStreamIsMinusOne()
        {
            using LoopbackDevice device = new LoopbackDevice("A", 0);
            using TcpStream stream = new TcpStream("127.0.0.1", device.Port, -1);

            // The device sends "A" and ends its side, so the first read returns its byte value.
            Assert.Equal('A', stream.Read());
            // At end of stream the single-byte read returns -1.
            Assert.Equal(-1, stream.Read());
        }

        [Fact]
        public void ClosingTwiceDoesNotThrow()
        {
            using LoopbackDevice device = new LoopbackDevice("", 0);
            TcpStream stream = new TcpStream("127.0.0.1", device.Port, -1);

            stream.Close();
            // The second Close must not throw.
            stream.Close();
        }
    }
}
