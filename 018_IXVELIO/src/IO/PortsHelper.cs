/*
 * Lists the serial port numbers reported by the system.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace IXVELIO.IO
{
    public class PortsHelper
    {
        public static List<int> GetCOMPortIDs()
        {
            List<int> res = new List<int>();

            foreach (string commName in SerialPort.GetPortNames())
            {
                // Strips "COM" and parses the rest, so "COM3" gives 3. Convert.ToInt32 throws if
                // anything other than digits is left.
                if (commName.Contains("COM"))
                    res.Add( Convert.ToInt32(commName.Replace("COM", "")) );
            }

            return res;
        }
    }
}
