// Stand-in for MediaInfo's .NET wrapper, which no package registry serves: a small wrapper over
// Debian's libmediainfo (package libmediainfo0v5, libmediainfo.so.0) through its C API, with only
// the members the catalog library calls. Strings cross the API as UTF-8 (the MediaInfoA_* forms).
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MediaInfoLib
{
    public enum StreamKind
    {
        General,
        Video,
        Audio,
        Text,
        Other,
        Image,
        Menu,
    }

    public class MediaInfo
    {
        private const string Library = "libmediainfo.so.0";

        [DllImport(Library)] private static extern IntPtr MediaInfoA_New();
        [DllImport(Library)] private static extern void MediaInfoA_Delete(IntPtr handle);
        [DllImport(Library)] private static extern UIntPtr MediaInfoA_Open(IntPtr handle, byte[] fileName);
        [DllImport(Library)] private static extern void MediaInfoA_Close(IntPtr handle);
        [DllImport(Library)] private static extern IntPtr MediaInfoA_Option(IntPtr handle, byte[] option, byte[] value);
        [DllImport(Library)] private static extern IntPtr MediaInfoA_Get(IntPtr handle, int streamKind, UIntPtr streamNumber, byte[] parameter, int infoKind, int searchKind);
        [DllImport(Library)] private static extern UIntPtr MediaInfoA_Count_Get(IntPtr handle, int streamKind, IntPtr streamNumber);

        private IntPtr handle;

        public MediaInfo()
        {
            handle = MediaInfoA_New();
            // This libmediainfo leaves Cover_Data empty unless it is asked for as base64 text.
            MediaInfoA_Option(handle, Utf8("Cover_Data"), Utf8("base64"));
        }

        ~MediaInfo()
        {
            MediaInfoA_Delete(handle);
        }

        /// <summary>
        /// Returns 1 when the file was opened, 0 otherwise.
        /// </summary>
        public int Open(string fileName)
        {
            return (int)MediaInfoA_Open(handle, Utf8(fileName));
        }

        public void Close()
        {
            MediaInfoA_Close(handle);
        }

        /// <summary>
        /// The text value of a parameter of one stream; empty when the stream or parameter is absent.
        /// </summary>
        public string Get(StreamKind streamKind, int streamNumber, string parameter)
        {
            // infoKind 1 is the value as text, searchKind 0 looks the parameter up by name.
            IntPtr value = MediaInfoA_Get(handle, (int)streamKind, (UIntPtr)(uint)streamNumber, Utf8(parameter), 1, 0);
            return FromUtf8(value);
        }

        /// <summary>
        /// The number of streams of a kind.
        /// </summary>
        public int Count_Get(StreamKind streamKind)
        {
            return (int)MediaInfoA_Count_Get(handle, (int)streamKind, (IntPtr)(-1));
        }

        private static byte[] Utf8(string text)
        {
            return Encoding.UTF8.GetBytes(text + "\0");
        }

        private static string FromUtf8(IntPtr text)
        {
            if (text == IntPtr.Zero)
                return string.Empty;
            int length = 0;
            while (Marshal.ReadByte(text, length) != 0)
                length++;
            byte[] bytes = new byte[length];
            Marshal.Copy(text, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
