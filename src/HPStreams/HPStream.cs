using System.IO;


namespace Com.HP.App.HPToolkit.HPStreams
{
	/// <summary>
	/// HP.Streams is an abstract class for reading and writing to complex
	/// streams of data from clients such a USB, Ethernet, HTTP, and that 
	/// organizes data in channels to the extend that the client supports.
	/// This class derives from System.IO.Stream have the characteristic
	/// of those .Net framework classes that allow clients to read and write
	/// to it without losing any data that was left on stream from prior calls.
	/// This class expects that clients will 'always' be using the Read 
	/// and Write methods to access data from the remote peers.
	/// An HP eio device is an example of the kind of device this class 
	/// was meant to support.  A single peripheral can have any number of 
	/// communication channels.
	/// </summary>
	public abstract class HPStream: Stream
	{
		/// <summary>
		/// Address the stream was opened with; subclasses put it in their exception messages so a
		/// failure can be traced to a device.
		/// </summary>
		public string _address;

		public HPStream(string address)
		{
			_address = address;
		}

		/// <summary>
		/// Single-byte read; subclasses return the byte as 0 to 255, or -1 when nothing could be
		/// read.
		/// </summary>
		public abstract int Read();
		/// <summary>
		/// Fills the whole buffer and returns the byte count the driver reports.
		/// </summary>
		public abstract int Read(byte[] buf);
	}
}
