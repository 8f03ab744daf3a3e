using DALBERA.Models;
using System.Web;

namespace DALBERA.Helpers
{
    public class UserAuthorityTool
    {
        /// <summary>
        /// Empty constructor; the class holds no state or members.
        /// </summary>
        public UserAuthorityTool()
        {

        }
    }
}
