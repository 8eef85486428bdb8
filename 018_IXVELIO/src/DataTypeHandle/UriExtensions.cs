/*
 * Reads a WPF application resource addressed by a URI into a string.
 */
using System;
using System.IO;
using System.Windows;

namespace IXVELIO.DataTypeHandle
{
    public static class UriExtensions
    {
        public static string ReadText(this Uri uri)
        {
            try
            {
                using (var stream = new StreamReader(Application.GetResourceStream(uri).Stream))
                    return stream.ReadToEnd();
            }
            catch { return null; }
        }
    }
}
