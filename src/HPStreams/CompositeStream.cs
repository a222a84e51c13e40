using System;
using System.Net.Sockets;
using System.IO;

namespace Com.HP.App.HPToolkit.HPStreams
{
    
    /// <summary>
    /// CompositeStream provides methods to open, close and access data over
    /// a USB composite bulk channel at a particular address.
    /// </summary>
    public class CompositeStream : HPStream
    {
        private Boolean _didChannelOpen;

        /// <summary>
        /// The bulk channel is opened in the constructor. A failed open throws, so a constructed
        /// instance always starts with the channel open.
        /// </summary>
        public CompositeStream(String address)
            : base (address)
        {
            _didChannelOpen = USBCompStreamsInterface.OpenBulk(address);

            if (!_didChannelOpen)
                throw new Exception("CompositeStreams constructor, could not connect: " + _address);
        }

        public override void Close()
        {
            // CloseBulk is only called for a channel this instance opened. A false result throws
            // before base.Close runs; after a good close the channel counts as not open.
            if (_didChannelOpen)
            {
                bool didChannelClose = USBCompStreamsInterface.CloseBulk();

                if (!didChannelClose)
		            throw new Exception("CompositeStreams.CloseBulk(): " + _address);               
                _didChannelOpen = false;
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
            set
            {
                if (Position > 0)
                    Position = value;                 
            }
        }

        /// <summary>
        /// Reads a single byte through Read(byte[], int, int), which throws when the channel read
        /// fails and returns 0 when it brings no bytes; that gives -1.
        /// </summary>
        public override int Read()
        {
            int val = -1;                       
            if (_didChannelOpen)
            {                
                byte[] data = new byte[1];
                if (Read(data, 0, 1) > 0)
                    val = data[0];
            }

            return val;
        }

        /// <summary>
        /// Returns -1 on a failed bulk read and 0 if the channel is not open. Otherwise it returns
        /// the count the native call reports.
        /// </summary>
        public override int Read(byte[] buffer)
        {
            ulong bytesRead = 0;

            if (_didChannelOpen)
            {                
                bytesRead = (ulong) buffer.Length;
                bool didReadingFromChannel = USBCompStreamsInterface.ReadBulk(buffer, ref bytesRead);
                 if (didReadingFromChannel == false)
                    return -1;
            }

            return (int) bytesRead;            
        }

        /// <summary>
        /// All count bytes of the temporary buffer are copied into buffer at offset, whatever count
        /// the native read reports. The buffer must therefore have room for offset + count bytes. A
        /// zero count or an unopened channel returns 0 without a native call.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            ulong bytesRead = (ulong) count;
            
            byte[] newBuffer = new byte[count] ;  
            
            if (_didChannelOpen && bytesRead != 0)
            {      
                bool didReadingFromChannel = USBCompStreamsInterface.ReadBulk(newBuffer, ref bytesRead);
                if (didReadingFromChannel == false)
                    throw new Exception("CompositeStreams.ReadBulk(): " + _address);

                for(int i = 0; i < newBuffer.Length; i++)
                     buffer[i + offset] = newBuffer[i];

                return (int)bytesRead;                
            }

            return 0;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            ulong bytesWrite = (ulong) count;
                        
            // The native call takes a whole array with no offset, so only the requested slice is
            // copied out first. offset + count must lie within buffer, or the copy loop throws.
            byte[] finalBuffer = new byte[count] ;  

            //We need to copy just the bytes that will be written.
            for (int i = 0; i < finalBuffer.Length; i++)
                finalBuffer[i] = buffer[i + offset];
                        
            if (_didChannelOpen)
            {
               bool didWritingToChannel = USBCompStreamsInterface.WriteBulk(finalBuffer, ref bytesWrite);
                if (didWritingToChannel == false || bytesWrite != (ulong) count)
                    throw new Exception("CompositeStreams.WriteBulk(): " + _address);
                // I do not know why we need a sleep here, but at the moment, without this
                // sleep, the printer does not receive the complete job.
                System.Threading.Thread.Sleep(500);
            }            
        }

        /// <summary>
        /// Writes go straight to the native call, so there is nothing to flush.
        /// </summary>
        public override void Flush()
        {
            // Do nothing
        }

        /// <summary>
        /// This channel cannot seek. Seek, Length and Position all report 0.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            return 0;
        }

        public override void SetLength(long value)
        {
        }		                
    }
}
