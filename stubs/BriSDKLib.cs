// Stand-in for BriSDKLib, the vendor's wrapper of the USB caller-ID box's driver DLL, which cannot
// be had. One channel; only the members ZiPeiLuYinHe calls. While the device is open, each line
// appended to callerid.txt in the working folder is an incoming number: the stand-in keeps it,
// raises the callback registered with QNV_Event, and answers QNV_CallLog with it.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Com.Dalvedex.Windows.LaiDianTong
{
    public static class BriSDKLib
    {
        /// <summary>The file the incoming numbers are appended to, one a line.</summary>
        public const string CallsFile = "callerid.txt";

        private static Delegate callback;
        private static int userData;
        private static string number = "";
        private static Thread watcher;
        private static volatile bool open;

        public static int QNV_OpenDevice(int type, int value, string text)
        {
            string path = Path.Combine(Environment.CurrentDirectory, CallsFile);
            long position = File.Exists(path) ? new FileInfo(path).Length : 0;
            open = true;
            watcher = new Thread(() => Watch(path, position)) { IsBackground = true };
            watcher.Start();
            return 1;
        }

        /// <summary>One channel, and channel 0 is a caller-ID line.</summary>
        public static int QNV_DevInfo(int channel, int type)
        {
            return 1;
        }

        public static int QNV_Event(short channel, int type, int value, IntPtr function, StringBuilder text, int size)
        {
            // Under Mono a pointer made from a delegate gives that delegate back.
            callback = Marshal.GetDelegateForFunctionPointer(function, typeof(Action));
            userData = value;
            return 1;
        }

        /// <summary>Not recording.</summary>
        public static int QNV_GetDevCtrl(short channel, int type)
        {
            return 0;
        }

        /// <summary>1 when a number has come in.</summary>
        public static int QNV_CallLog(short channel, int type, string text, int size)
        {
            return number.Length > 0 ? 1 : 0;
        }

        /// <summary>Copies the number's bytes into the buffer that starts at buffer; returns their count.</summary>
        public static unsafe int QNV_CallLog(short channel, int type, ref byte buffer, int size)
        {
            byte[] bytes = Encoding.Default.GetBytes(number);
            int count = Math.Min(bytes.Length, size);
            fixed (byte* target = &buffer)
                Marshal.Copy(bytes, 0, (IntPtr)target, count);
            return count;
        }

        public static int QNV_CloseDevice(int type, int value)
        {
            open = false;
            return 1;
        }

        private static void Watch(string path, long position)
        {
            while (open)
            {
                Thread.Sleep(200);
                if (!File.Exists(path) || new FileInfo(path).Length <= position) continue;
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    stream.Position = position;
                    string text = new StreamReader(stream).ReadToEnd();
                    int end = text.LastIndexOf('\n') + 1;
                    position += Encoding.UTF8.GetByteCount(text.Substring(0, end));
                    foreach (string line in text.Substring(0, end).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        number = line.Trim();
                        if (open && callback != null)
                            callback.DynamicInvoke((short)0, userData, 0, 0, 0, 0, IntPtr.Zero, IntPtr.Zero);
                    }
                }
            }
        }
    }
}
