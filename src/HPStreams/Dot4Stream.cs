using System;
using System.IO;


namespace Com.HP.App.HPToolkit.HPStreams
{
	/// <summary>
	/// Stream over a named service channel reached by address and port, through the
	/// Dot4StreamsInterface driver calls.
	/// </summary>
	public class Dot4Stream: HPStream
	{
		private bool _didChannelOpen;
		private string _serviceName;

		public Dot4Stream(string address, int portNum, string serviceName, bool useStream): base(address)
		{
			_serviceName = serviceName;

			// this method will throw an exception if it cannot connect to eio server
			_didChannelOpen = Dot4StreamsInterface.OpenConnection(address, portNum, serviceName, useStream);
			// The constructor throws rather than leaving an object around whose channel never
			// opened.
			if ( !_didChannelOpen )
				throw new Exception("Dot4Streams constructor, could not connect: " + _address);
		}

        /**
		 * This method will call the dll interface to close the connection to the device
		 * All clients using this class need to call this method when they are done or risk
		 * leaving the interface in a bad state
		 */
		public override void Close()
		{
			// The driver Close is called only while the channel is open, and a failed close throws
			// before base.Close runs.
			if ( _didChannelOpen )
			{
				bool result = Dot4StreamsInterface.Close();
				if ( !result )
					throw new Exception("Dot4Streams.Close(), could not close connection: " + _address );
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
				if ( Position > 0 )
					Position = value;
			}
		}

		/**
		 * This method will call the dll and get bytes from it
		 * We have to create buffer and pass that to the dll.
		 * The return value from this method is the status of the read. -1 means
		 * nothing could be read; a failed driver read throws.
		 */
		public override int Read()
		{
			// Starts as -1 so a stream whose channel never opened reports failure instead of a
			// byte value.
			int value = -1;
			if ( _didChannelOpen )
			{
				byte[] buffer = new byte[1] ;
				if ( Read(buffer, 0, 1) > 0 )
					value = buffer[0];	
			}
			return value;
		}

		/** 
		 * This method will call the dll and get bytes from it
		 * We have to create buffer and pass that to the dll.
		 */
		public override int Read( byte[] buffer )
		{
			// Stays 0 when the channel is not open, so the method then returns 0 rather than -1.
			ulong count = 0;
			if ( _didChannelOpen )
			{
				count = (ulong)buffer.Length;
				// The driver gets the buffer length in count and writes back how many bytes it
				// actually read.
				bool status = Dot4StreamsInterface.Read(buffer, ref count);
				if ( !status ) 
					return -1;
			}
			return (int)count;
		}

		/**
		 * This method fills in the buffer argument, starting at the given
		 * offset. The amount of data read is given by the count argument
		 * @return number of bytes read
		 */
		public override int Read(byte[] buffer, int offset, int count)
		{
			// first create the appropriate sized array to read data into
			// A negative count makes this conversion wrap to a huge value, and the allocation
			// below fails.
			ulong bytesRead = (ulong)count;
			// Reads go into a scratch array first, because the driver call takes no offset.
			byte[] recvBytes = new byte[bytesRead];
			
			// if the connection is still good keep reading
			if ( _didChannelOpen && bytesRead != 0 )
			{
				bool status = Dot4StreamsInterface.Read(recvBytes, ref bytesRead);
				if ( !status ) 
					throw new Exception("Dot4Streams.Read(): " + _address);
				for ( int i=0; i < recvBytes.Length; i++ )
				    buffer[i + offset] = recvBytes[i];

				// Returns the driver's reported count, which may be smaller than the count
				// requested.
				return (int) bytesRead;
			}
			return 0;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			// The slice is copied out first, because the driver call always starts at index zero
			// of the array it is given.
			byte[] sendBuffer = new byte[count];			

			for ( int i=0; i < sendBuffer.Length; i++ )
                sendBuffer[i] = buffer[i + offset];

			// When the channel is not open, the bytes are dropped silently and no exception is
			// thrown.
			if (_didChannelOpen)
			{
				ulong bytesWritten = (ulong)count;
				bool status = Dot4StreamsInterface.Write(sendBuffer, ref bytesWritten);
				if ( !status || bytesWritten != (ulong)count )
					throw new Exception("CompositeStreams.Write(): " + _address);
			}
		}

		public override void Flush()
		{
			return ;
		}

		// seek is not supported
		public override long Seek(long offset,SeekOrigin origin)
		{
			return 0;
		}
		// set length is not supported
		public override void SetLength(long value)
		{
			return;
		}
	}
}
