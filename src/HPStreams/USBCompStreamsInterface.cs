/*
 * Declares static P/Invoke entry points into the native hppccompio library: opening and closing a
 * bulk port, reading and writing byte buffers with a by-reference size, and a wait call taking an
 * IntPtr event handle.
 */
using System;
using System.Runtime.InteropServices;


namespace Com.HP.App.HPToolkit.HPStreams
{
	public class USBCompStreamsInterface
	{
		// this imports are the methods from the dll
		[DllImport("hppccompio")]
		public static extern bool OpenBulk(string port);
		[DllImport("hppccompio")]
		public static extern bool CloseBulk();
		[DllImport("hppccompio")]
		public static extern bool ReadBulk(byte[] bytes, ref ulong size);
		[DllImport("hppccompio")]
		public static extern bool WriteBulk(byte[] bytes, ref ulong size);
		[DllImport("hppccompio")]
		public static extern bool WaitForInterruptEvent(IntPtr InterruptEvent);

		public USBCompStreamsInterface()
		{
			Console.WriteLine("USBCompStreamsInterface constructor: initializing...");
		}
	}
}
