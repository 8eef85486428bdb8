/*
 * Gets the machine host ID from the native HostIDGenerator library, which writes it into a
 * BSTR-marshalled string passed by reference with a buffer length of 20.
 */
using System;
using System.Runtime.InteropServices;


namespace IrisWebServerFromDotNetUtil.Code.License
{
    public class ServerIDManager
    {
        [DllImport(@"HostIDGenerator.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt64 GetMachineHostID([MarshalAs(UnmanagedType.BStr)] ref string sHostID, int iBufLength);

        
        public static string GetServerID()
        {
            string sHostIDt = null;
            // The returned count is ignored. The ID is whatever the native call wrote, or null.
            ulong iSize = GetMachineHostID(ref sHostIDt, 20);

            return sHostIDt;
        }
    }
}
