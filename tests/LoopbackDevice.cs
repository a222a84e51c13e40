using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Com.HP.App.HPToolkit.Tests
{
    /// <summary>
    /// Plays the device on a 127.0.0.1 port: accepts one connection, reads until the request is
    /// whole (requestLength bytes, or else up to the blank line of an HTTP header), sends the
    /// reply, ends its side and drains what is left until the client closes. A device made to reset
    /// resets the connection once the request is whole, and sends no reply.
    /// </summary>
    public sealed class LoopbackDevice : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public LoopbackDevice(string reply, int requestLength = -1, bool reset = false)
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Received = Task.Run(() => Serve(Encoding.UTF8.GetBytes(reply), requestLength, reset));
        }

        public int Port { get; }

        /// <summary>
        /// The request as the device read it.
        /// </summary>
        public Task<string> Received { get; }

        /// <summary>
        /// A loopback port on which nothing listens.
        /// </summary>
        public static int ClosedPort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private string Serve(byte[] reply, int requestLength, bool reset)
        {
            using TcpClient client = _listener.AcceptTcpClient();
            NetworkStream stream = client.GetStream();
            MemoryStream received = new MemoryStream();
            byte[] buffer = new byte[4096];
            int count;
            while (!IsWhole(received, requestLength) && (count = stream.Read(buffer, 0, buffer.Length)) > 0)
                received.Write(buffer, 0, count);
            if (reset)
            {
                client.Client.Close(0);
                return Encoding.UTF8.GetString(received.ToArray());
            }
            stream.Write(reply, 0, reply.Length);
            client.Client.Shutdown(SocketShutdown.Send);
            while (stream.Read(buffer, 0, buffer.Length) > 0)
            {
            }
            return Encoding.UTF8.GetString(received.ToArray());
        }

        private static bool IsWhole(MemoryStream received, int requestLength)
        {
            if (requestLength >= 0)
                return received.Length >= requestLength;
            return Encoding.UTF8.GetString(received.ToArray()).Contains("\r\n\r\n");
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
