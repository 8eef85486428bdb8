using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace IXVELIO.Windows
{
    /// <summary>
    /// Saves a window's placement (normal position, state) as WINDOWPLACEMENT XML and restores it.
    /// </summary>
    public static class WindowPlacement
    {
        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT
        {
            public int length;
            public int flags;
            public int showCmd;
            public POINT minPosition;
            public POINT maxPosition;
            public RECT normalPosition;
        }

        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;

        private static readonly Encoding encoding = new UTF8Encoding(true);
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(WINDOWPLACEMENT));

        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, out WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// Empty or unreadable XML leaves the window as it is. A window saved minimized comes back
        /// in its normal state.
        /// </summary>
        public static void SetPlacement(IntPtr windowHandle, string placementXml)
        {
            if (string.IsNullOrEmpty(placementXml))
            {
                return;
            }

            WINDOWPLACEMENT placement;
            try
            {
                using (var memoryStream = new MemoryStream(encoding.GetBytes(placementXml)))
                {
                    placement = (WINDOWPLACEMENT)serializer.Deserialize(memoryStream);
                }
            }
            catch (InvalidOperationException)
            {
                // Stored XML that does not parse is ignored.
                return;
            }

            placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
            placement.flags = 0;
            placement.showCmd = placement.showCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : placement.showCmd;
            SetWindowPlacement(windowHandle, ref placement);
        }

        /// <summary>
        /// The XML starts with a byte order mark and carries the xsi/xsd namespace declarations of
        /// XmlSerializer.
        /// </summary>
        public static string GetPlacement(IntPtr windowHandle)
        {
            GetWindowPlacement(windowHandle, out WINDOWPLACEMENT placement);

            using (var memoryStream = new MemoryStream())
            {
                using (var xmlTextWriter = new XmlTextWriter(memoryStream, encoding))
                {
                    serializer.Serialize(xmlTextWriter, placement);
                }
                return encoding.GetString(memoryStream.ToArray());
            }
        }
    }
}
