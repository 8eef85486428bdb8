/*
 * Exposes a connector type enum and a database interface to COM. The fixed GUIDs keep their
 * identities stable for COM clients, and strings cross the boundary as BSTRs.
 */
using System;
using System.Runtime.InteropServices;

namespace IrisDB
{
    [Guid("9F5B6979-BEF3-4437-9048-3D3ADC52BD8F")]
    [ComVisible(true)]
    public enum ConnectorType
    {
        npgsql = 0,
        odbc = 1
    }

    [Guid("2C8C5335-52DA-4BD1-96A5-35507130DE31")]
    [ComVisible(true)]
    public interface IcDatabase
    {
         int COMGetFrame(long iProxyFrameID, [MarshalAs(UnmanagedType.BStr)] out string sImage);

        void SetConnectorType(ConnectorType connectorType, [MarshalAs(UnmanagedType.BStr)] string sConnectionString);
        
    }
}
