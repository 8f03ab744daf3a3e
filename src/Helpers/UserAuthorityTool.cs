using DALBERA.Models;
using DALBERA.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace DALBERA.Helpers
{
    public class UserAuthorityTool
    {
        /// <summary>
        /// Empty constructor; the class holds only static members.
        /// </summary>
        public UserAuthorityTool()
        {

        }

        /// <summary>
        /// The permit ids of the session user's group that are SystemAuthority values.
        /// </summary>
        public static List<int> GetSystemAuth()
        {
            return GetGroupPermits().Where(x => Enum.IsDefined(typeof(SystemAuthority), x)).ToList();
        }

        /// <summary>
        /// The permit ids of the session user's group that are FeederAuthority values.
        /// </summary>
        public static List<int> GetFeederAuth()
        {
            return GetGroupPermits().Where(x => Enum.IsDefined(typeof(FeederAuthority), x)).ToList();
        }

        private static List<int> GetGroupPermits()
        {
            string userid = CurrentLogIn.UserID;
            if (string.IsNullOrEmpty(userid))
                return new List<int>();
            using (SADMSDbContext db = new SADMSDbContext())
            {
                return (from u in db.Userlist
                        join r in db.Groupright on u.group_id equals r.group_id
                        where u.user_id == userid
                        select r.permit_id).ToList();
            }
        }
    }
}
