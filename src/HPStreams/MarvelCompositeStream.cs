using System;
using System.IO;
using System.Threading;


namespace Com.HP.App.HPToolkit.HPStreams
{
	/// <summary>
	/// Bulk USB stream through MarvelUSBCompStreamsInterface, with one channel opened per instance.
	/// </summary>
	public class MarvelCompositeStream: HPStream
	{		
		private bool _didChannelOpen;

		public MarvelCompositeStream(string address): base(address)
		{
			// this method will throw an exception if it cannot connect to peripheral
			_didChannelOpen = MarvelUSBCompStreamsInterface.OpenBulk(address);
			// The constructor throws if OpenBulk fails, so every live instance has an open
			// channel.
			if ( !_didChannelOpen )
				throw new Exception("MarvelCompositeStream constructor, could not connect: " + _address);
		}

		/**
		 * This method will call the dll interface to close the connection to the device
		 * All clients using this class need to call this method when they are done or risk
		 * leaving the interface in a bad state
		 */
		public override void Close()
		{
			// CloseBulk is called only while the channel is open, and a failed close throws before
			// base.Close runs.
			if ( _didChannelOpen )
			{
				bool result = MarvelUSBCompStreamsInterface.CloseBulk();
				if ( !result )
					throw new Exception("MarvelCompositeStream.CloseBulk(): " + _address );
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
			// Stays -1 if the channel is not open.
			int value = -1;
			if ( _didChannelOpen )
			{
				byte[] buffer = new byte[1] ;
				// Read with offset throws when ReadBulk fails; no bytes read stays -1.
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
			// Returned unchanged when the channel is closed, so the caller sees zero bytes.
			ulong count = 0;

			if ( _didChannelOpen )
			{
				count = (ulong)buffer.Length;
				bool status = MarvelUSBCompStreamsInterface.ReadBulk(buffer, ref count);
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
			byte[] recvBytes = new byte[bytesRead];

			// if the connection is still good keep reading
			if ( _didChannelOpen && bytesRead != 0 )
			{
				bool status = MarvelUSBCompStreamsInterface.ReadBulk(recvBytes, ref bytesRead);
				// A driver failure throws, so it is not taken for an empty read.
				if ( !status )
					throw new Exception("MarvelCompositeStream.ReadBulk(): " + _address);
				for ( int i=0; i < recvBytes.Length; i++ )
				    buffer[i + offset] = recvBytes[i];

				// This is the count the driver reports, which may be below the count requested.
				return (int) bytesRead;
			}
			return 0;
		}

		/**
		 * This method will write to the specified stream.
		 */
		public override void Write(byte[] buffer, int offset, int count)
		{
			// Copied into a zero-based array, because WriteBulk takes no offset.
			byte[] sendBuffer = new byte[count];

			for ( int i=0; i < sendBuffer.Length; i++ )
				sendBuffer[i] = buffer[i + offset];

			if (_didChannelOpen)
			{
				ulong bytesWritten = (ulong)count;
				bool status = MarvelUSBCompStreamsInterface.WriteBulk(sendBuffer, ref bytesWritten);
				if ( !status || bytesWritten != (ulong)count )
					throw new Exception("MarvelCompositeStream.WriteBulk(): " + _address);

				// Every successful write blocks the calling thread for half a second before
				// returning.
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
