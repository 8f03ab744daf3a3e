/*
 * Carries login input and outcome; LogInFailReason starts as an empty string, not null.
 */
namespace DALBERA.Models
{
    public class UserData
    {
        public string UserID { get; set; }
        public string UserPassword { get; set; }
        public string UserName { get; set; }
        public string LogInFailReason { get; set; } = string.Empty;
        public string UDPIp { get; set; }
        public string UDPPort { get; set; }
    }
}
