using System;
using System.IO;
using System.Threading;


namespace Com.HP.App.HPToolkit.HPStreams
{
	/// <summary>
	/// Bulk USB stream through the FXCompChannel driver, with debug tracing at level 3.
	/// </summary>
	public class LegacyCompositeStream: HPStream
	{		
		private bool _didChannelOpen;

		public LegacyCompositeStream(string address): base(address)
		{
			// this method will throw an exception if it cannot connect to eio server
			HPDebug.DebugOutput.WriteLine("LegacyCompositeStream: Entering Constructor", 3);
			HPDebug.DebugOutput.WriteLine("LegacyCompositeStream: Constructor - Address of Port is: " + address, 3);
			// The address is passed straight to OpenBulk as the port name.
			_didChannelOpen = LegacyUSBCompStreamsInterface.OpenBulk(address);
			// Throws so that a constructed instance always has an open bulk channel.
			if ( !_didChannelOpen )
				throw new Exception("LegacyCompositeStreams constructor, could not connect: " + _address);
			HPDebug.DebugOutput.WriteLine("LegacyCompositeStream: Exiting Constructor", 3);
		}

		/**
		 * This method will call the dll interface to close the connection to the device
		 * All clients using this class need to call this method when they are done or risk
		 * leaving the interface in a bad state
		 */
		public override void Close()
		{
			// CloseBulk runs only while the channel is open; if it fails, the exception skips
			// base.Close.
			if ( _didChannelOpen )
			{
				bool result = LegacyUSBCompStreamsInterface.CloseBulk();
				if ( !result )
					throw new Exception("LegacyCompositeStreams.CloseBulk(): " + _address );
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
			// Stays -1 when the channel is closed.
			int value = -1;
			if ( _didChannelOpen )
			{
				byte[] buffer = new byte[1] ;
				// A failed ReadBulk makes the offset overload throw; no bytes read stays -1.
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
			// Stays 0 when the channel is closed, and the method returns it as the byte count.
			ulong count = 0;

			if ( _didChannelOpen )
			{
				count = (ulong)buffer.Length;
				bool status = LegacyUSBCompStreamsInterface.ReadBulk(buffer, ref count);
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
			ulong bytesRead = (ulong)count;
			// Holds the driver data before it is copied to the caller's offset.
			byte[] recvBytes = new byte[bytesRead];

			// if the connection is still good keep reading
			if ( _didChannelOpen && bytesRead != 0 )
			{
				bool status = LegacyUSBCompStreamsInterface.ReadBulk(recvBytes, ref bytesRead);
				// A driver failure throws, so it is not taken for an empty read.
				if ( !status )
					throw new Exception("LegacyCompositeStreams.ReadBulk(): " + _address);

				for ( int i=0; i < recvBytes.Length; i++ )
					buffer[i + offset] = recvBytes[i];

				// The byte count reported by the driver.
				return (int) bytesRead;
			}
			return 0;
		}

		/**
		 * This method will call the dll and write bytes to it
		 * We have to create buffer and pass that to the dll.
		 */
		public override void Write(byte[] buffer, int offset, int count)
		{
			// create a new Byte array to write to dll
			// WriteBulk always starts at index zero, so the requested slice is copied here first.
			byte[] sendBuffer = new byte[count];

			for ( int i=0; i < sendBuffer.Length; i++ )
				sendBuffer[i] = buffer[i + offset];

			// Nothing is sent, and no exception is raised, if the channel is closed.
			if (_didChannelOpen)
			{
				ulong bytesWritten = (ulong)count;
				bool status = LegacyUSBCompStreamsInterface.WriteBulk(sendBuffer, ref bytesWritten);
				if ( !status || bytesWritten != (ulong)count )
					throw new Exception("LegacyCompositeStreams.WriteBulk(): " + _address);

				// Each successful write is followed by a 500 ms pause on the calling thread.
				Thread.Sleep(500);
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
