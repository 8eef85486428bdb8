/*
 * Holds one setting, a list of asset search location strings. The list is not created by the
 * class, so it stays null until assigned.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;
using IXVELIO.DataTypeHandle;
using System.Xml.Serialization;
using IXVELIO.Object;
using File = System.IO.File;

namespace CommonControls.Code.MainPlayer.WebSocket.PackageReader.Data
{
    public class Settings
    {
        public List<string> AssetSearchLocations { get; set; }
    }
}
