/*
 * Declares static P/Invoke entry points into the native FXCompChannel library: opening and closing
 * a bulk port, reading and writing byte buffers, and querying available bytes, last status and the
 * timeout.
 */
using System;
using System.Runtime.InteropServices;


namespace Com.HP.App.HPToolkit.HPStreams
{
	public class LegacyUSBCompStreamsInterface
	{
		// this imports are the methods from the dll
		[DllImport("FXCompChannel")]
		public static extern bool OpenBulk(string port);
		[DllImport("FXCompChannel")]
		public static extern bool CloseBulk();
		/// <summary>
		/// Callers pass the buffer capacity in size and take the value left there as the byte
		/// count.
		/// </summary>
		[DllImport("FXCompChannel")]
		public static extern bool ReadBulk(byte[] bytes, ref ulong size);
		[DllImport("FXCompChannel")]
		public static extern bool WriteBulk(byte[] bytes, ref ulong size);
		[DllImport("FXCompChannel")]
		public static extern ulong BytesAvailable();
		[DllImport("FXCompChannel")]
		public static extern ulong GetLastStatus();
		[DllImport("FXCompChannel")]
		public static extern ulong GetTimeout();
		[DllImport("FXCompChannel")]
		public static extern void SetTimeout(ulong timeout);

		/// <summary>
		/// Every member is static, so an instance holds no state; constructing one only prints a
		/// console line.
		/// </summary>
		public LegacyUSBCompStreamsInterface()
		{
			Console.WriteLine("CompositeStreamInterface constructor: initializing...");
		}
	}
}
