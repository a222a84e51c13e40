/*
 * Declares static P/Invoke entry points into the native hppdcompio library: opening and closing a
 * bulk port, reading and writing byte buffers with a by-reference size, and a wait call taking an
 * IntPtr event handle.
 */
using System;
using System.Runtime.InteropServices;


namespace Com.HP.App.HPToolkit.HPStreams
{
	public class USBCompStreamsInterface64
	{
		// this imports are the methods from the dll
		[DllImport("hppdcompio")]
		public static extern bool OpenBulk(string port);
		[DllImport("hppdcompio")]
		public static extern bool CloseBulk();
		[DllImport("hppdcompio")]
		public static extern bool ReadBulk(byte[] bytes, ref ulong size);
		[DllImport("hppdcompio")]
		public static extern bool WriteBulk(byte[] bytes, ref ulong size);
		[DllImport("hppdcompio")]
		public static extern bool WaitForInterruptEvent(IntPtr InterruptEvent);

		public USBCompStreamsInterface64()
		{
			Console.WriteLine("USBCompStreamsInterface64 constructor: initializing...");
		}
	}
}
