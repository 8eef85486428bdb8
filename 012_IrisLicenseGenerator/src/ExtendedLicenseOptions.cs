namespace IrisLicenseGenerator
{
    // the license JSON can optionally contain an extended options structure with additional license params
    public class ExtendedLicenseOptions
    {
        // A server ID (a server's encrypted prod key) must be specified in the license to enable a server to validate as a valid domain server.
        public string ServerID { get; set; }
    }
}
