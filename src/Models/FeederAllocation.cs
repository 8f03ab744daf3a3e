/*
 * Holds a feeder request as Method and Value, and reads the SCADA-side address and port from
 * appSettings on every access.
 */
using System.Configuration;
using System.Web;

namespace DALBERA.Models
{
    public class FeederAllocation
    {
        public string SCADASideIP
        {
            get
            {
                return ConfigurationManager.AppSettings["SCADASideIP"];
            }
        }

        public int SCADASidePort 
        {
            get
            {
                // int.Parse throws when the setting is missing or not numeric.
                return int.Parse(ConfigurationManager.AppSettings["SCADASidePort"]);
            }
        }
        public string Method { get; set; }
        public string Value { get; set; }

        public bool DataValidity
        {
            get
            {
                // Only the exact, case-sensitive strings "feederName" and "Coordinate" are valid.
                if (Method != "feederName" && Method != "Coordinate")
                    return false;
                else
                    return true;
            }
        }
    }
}
