using System;
using System.Net.Sockets;
using System.IO;

namespace Com.HP.App.HPToolkit.HPStreams
{
    
    /// <summary>
    /// TcpStream provides methods to open, close and access data from a
    /// socket at a particular ip and port.  
    /// always has a communication end point at one end in a
    /// multinode configuration.  Normally this communication end point will
    /// not know if it is being communicated with at the other end with more
    /// than one connection beint established (although it could be a good
    /// idea to set up unique socket connection at the source emitting
    /// comm. end point so the ultimate recepient of the comm. traffic
    /// can sort out simultaneous connections.
    /// 
    /// While linux TCP sockets allow connections from anyone to any port,
    /// it is considered bad form for an application to listen on a port
    /// unnecessarily.  By choosing dynamic port number selection via the
    /// IPPORT_AUTO keyword to the syscomm() fn.  this should resolve potential
    /// problems with opening a port to be used for an original listener
    /// and then closing it.
    /// 
    /// A potential problem exists with the listening/transmitting strategy
    /// when two communication end points want to talk to each other.  Both
    /// want to open similar mechanisms for listening.  This problem can be
    /// resolved by allowing only one end to make the acceptance to the listener
    /// comm. link.  This allows the peer-to-peer communications
    /// (not matching listeners but one of two connections being opened at a
    /// time) can work.
    /// 
    /// </summary>
    public class TcpStream : HPStream
    {
        // Create an instance of the IPSocket class;;
        private MyTcpClient _clientSocket; 
        // Create a base Stream object.. which all streams derive from
        private NetworkStream _stream;

        /// <summary>
        /// Port used by Connect, including the IPv6 retry.
        /// </summary>
        private int _portNum;

        /// <summary>
        /// Connects in the constructor, so a constructed instance is already connected. A timeout
        /// of -1 means 12000 ms for both send and receive. An address containing ':' is treated as
        /// IPv6. Otherwise IPv4 is tried first, with IPv6 as a fallback.
        /// </summary>
        public TcpStream(string address, int portNum, int timeOut)
            : base (address)
        {           
            // The trimmed, lower-cased address is stored in _address and used in all later error
            // messages.
            address = address.Trim();
            address = address.ToLower();

            _address = address;
            _portNum = portNum;
            
            if (timeOut == -1)            
                timeOut = 12000;

            AddressFamily family = AddressFamily.Unknown;

            if (_address.Contains(":"))
                family = AddressFamily.InterNetworkV6;
            else
                family = AddressFamily.InterNetwork;

            try
            {               
                Connect(address, timeOut, family);
            }
            catch (Exception ex)
            {
                // if the print name is like "Dell_1720" then it may get resolved to ipv4 address which is not correct,
                // instead we need ipv6 address so connect to that
                if (family == AddressFamily.InterNetwork)
                {
                    try
                    {
                        // A successful IPv6 retry returns at once and leaves the connection in
                        // use. The failed IPv4 client is closed first.
                        if (_clientSocket != null)
                            _clientSocket.Close();
                        Connect(address, timeOut, AddressFamily.InterNetworkV6);
                        return;
                    }
                    catch (Exception inner_e)
                    {                          
                        // When the retry also fails, its error is only written to the console. The
                        // IPv4 error is the one thrown below.
                        System.Console.WriteLine("Still could not connect" + inner_e.Message);
                    }
                }
                if (_clientSocket != null)
                    Close();
                // "throw ex" rethrows the first connect error with its stack trace reset to this
                // line.
                throw ex;
            }

            if (_clientSocket == null)
                throw new Exception("IPSocketStreams constructor, Could not connect: " + _address);
        }

        /// <summary>
        /// ReceiveTimeout and SendTimeout are set only after Connect, so they bound reads and
        /// writes but not the connect itself.
        /// </summary>
        private void Connect(string address, int timeOut, AddressFamily addrFamily)
        {
            _clientSocket = new MyTcpClient(addrFamily);            
            _clientSocket.Connect(address, _portNum);
            _clientSocket.ReceiveTimeout = timeOut;
            _clientSocket.SendTimeout = timeOut;
            _stream = _clientSocket.GetStream();                               
        }

        /// <summary>
        /// Nulling _clientSocket and _stream makes a second Close, and every later Read and Write, a
        /// no-op; Read then returns 0. Any close error is rethrown as a plain Exception carrying
        /// the address.
        /// </summary>
        public override void Close()
        {
            try
            {
                if (_clientSocket != null)
                {
                    if (_stream != null)
                        _stream.Close();
                    _clientSocket.Close();
                    _clientSocket = null;
                    _stream = null;
                }
            }
            catch (Exception e)
            {
                throw new Exception("IPSocketStreams.Close(): " + _address + ", Could not close connection: " + e.Message);
            }
            
            base.Close();
        }
        
        public override bool CanRead
        {
              get
              {
                    return true;
              }
        }

        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override long Length
        {
            get
            {
                return 0;
            }
        }

        public override long Position
        {
            get
            {
                return 0;
            }
            set{ }
        }

        /// <summary>
        /// Returns -1 when the socket is already closed, or at end of stream, where the inner Read
        /// returns 0.
        /// </summary>
        public override int Read()
        {
            int val = -1;                       
            if (_clientSocket != null)
            {                
                byte[] data = new byte[1];
                if (Read(data, 0, 1) > 0)
                    val = data[0];
            }

            return val;
        }

        public override int Read(byte[] buffer)
        {
            int bytesRead = 0;           
           
            if (_clientSocket != null)
            {
                try
                {            
                    // Any read error closes the connection before the wrapped exception is thrown,
                    // so this instance cannot be reused after a failure.
                    bytesRead = _stream.Read(buffer, 0, buffer.Length); 
                }
                catch (Exception e)
                {
                    Close();
                    throw new Exception("IPSocketStreams.Read(): " + _address + ", Could not read from socket: " + e.Message);
                }
            }

            return bytesRead;            
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int bytesRead = 0;           
           
            if (_clientSocket != null)
            {
                try
                {
                    bytesRead = _stream.Read(buffer, offset, count);
                }
                catch (Exception e)
                {
                    Close();
                    throw new Exception("IPSocketStreams.Read(): " + _address + ", Could not read from socket: " + e.Message);
                }
            }

            return bytesRead;            
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_clientSocket != null)
            {
                try
                {            
                    // A write error also closes the connection before the wrapped exception is
                    // thrown.
                    _stream.Write(buffer, offset, count);
                }
                catch (Exception e)
                {
                    Close();
                    throw new Exception("IPSocketStreams.Write(): " + _address + ", Could not write to socket: " + e.Message);
                }
            }
        }

        /// <summary>
        /// NetworkStream writes go straight to the socket, so there is nothing to flush here.
        /// </summary>
        public override void Flush()
        {
          // Do nothing
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return 0;
        }

        public override void SetLength(long value)
        {
        }		                
    }

    /// <summary>
    /// TcpClient subclass that only exposes the protected Client socket through GetSocket.
    /// </summary>
    public class MyTcpClient: TcpClient
    {
        public MyTcpClient(AddressFamily family):base(family)
        {    
        }
        public Socket GetSocket
        {
            get{ return this.Client; }
        }
    }
 
}
