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
            Assert.ThrowsAny<Exception>(() => new TcpStream("127.0.0.1", LoopbackDevice.ClosedPort(), 2000));
        }
    }
}
