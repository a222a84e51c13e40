/*
 * Declares static P/Invoke entry points into the native mvusbews library for a USB composite bulk
 * channel: open by port, close, bulk read and write, and wait on an interrupt event passed as a
 * raw handle.
 */
using System;

namespace Com.HP.App.HPToolkit.HPStreams
{
        // usbComposite apis
     public class MarvelUSBCompStreamsInterface
    {
        [System.Runtime.InteropServices.DllImport("mvusbews", EntryPoint = "OpenBulk")]
        public static extern bool OpenBulk(string port);

        [System.Runtime.InteropServices.DllImport("mvusbews", EntryPoint = "CloseBulk")]
        public static extern bool CloseBulk();

        [System.Runtime.InteropServices.DllImport("mvusbews", EntryPoint = "ReadBulk")]
        public static extern bool ReadBulk(byte[] bytes, ref ulong size);

        [System.Runtime.InteropServices.DllImport("mvusbews", EntryPoint = "WriteBulk")]
        public static extern bool WriteBulk(byte[] bytes, ref ulong size);

        [System.Runtime.InteropServices.DllImport("mvusbews", EntryPoint = "WaitForInterruptEvent")]
        public static extern bool WaitForInterruptEvent(IntPtr InterruptEvent);

         /// <summary>
         /// The constructor only logs to the console; every extern is static, so calls need no
         /// instance.
         /// </summary>
         public MarvelUSBCompStreamsInterface()
         {
             Console.WriteLine("MarvelUSBCompStreamsInterface constructor: initializing...");
         }
    }
}
