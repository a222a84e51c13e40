/*
 * Declares static P/Invoke entry points into the native d4channel library to open a connection,
 * close it, read, write, query available data and set a timeout. Callers use the static methods
 * directly and need no instance.
 */
using System;

namespace Com.HP.App.HPToolkit.HPStreams
{
        // Devices Stream apis
     public class Dot4StreamsInterface
    {
        [System.Runtime.InteropServices.DllImport("d4channel", EntryPoint = "OpenConnection")]
        public static extern bool OpenConnection(string address, int port, string serviceName, bool stream);

        [System.Runtime.InteropServices.DllImport("d4channel", EntryPoint = "Close")]
        public static extern bool Close();

        /// <summary>
        /// The size is passed by reference, so the native side can overwrite it with a count other
        /// than the one requested; read it after the call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("d4channel", EntryPoint = "Read")]
        public static extern bool Read(byte[] bytes, ref ulong size);

        [System.Runtime.InteropServices.DllImport("d4channel", EntryPoint = "Write")]
        public static extern bool Write(byte[] bytes, ref ulong size);

        [System.Runtime.InteropServices.DllImport("d4channel", EntryPoint = "Available")]
        public static extern ulong Available();

        [System.Runtime.InteropServices.DllImport("d4channel", EntryPoint = "SetTimeout")]
        public static extern void SetTimeout(ulong timeout);

        /// <summary>
        /// Creating an instance only writes a console line, because every extern here is static.
        /// </summary>
        public Dot4StreamsInterface()
        {
            Console.WriteLine("StreamInterface constructor: initializing...");
        }
    }
}
