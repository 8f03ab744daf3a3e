using System;
using System.Configuration;
using PostgreSqlController.Postgresql;

namespace DALBERA.Models
{
    public class Common
    {
        /// <summary>
        /// Writes one USERLOG row with the current time; record ids are named in System/Log.
        /// </summary>
        public static void WriteUserLog(string userId, int recordId)
        {
            using (PostgreSqlAccess PSA = new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]))
            {
                PostgreSqlCommand CMD = new PostgreSqlCommand("insert into USERLOG(USER_ID,RECORD_ID,UPDATE_TIME) values(@USERID,@RECORDID,@TIME)");
                CMD.AddParameter("@USERID", userId);
                CMD.AddParameter("@RECORDID", recordId);
                CMD.AddParameter("@TIME", DateTime.Now);
                PSA.ExecuteQuery(CMD);
            }
        }
    }
}
