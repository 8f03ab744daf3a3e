/*
 * Keeps the signed-in user ID in the ASP.NET session under CURRENTUSERID, and this static property
 * hides the instance UserID inherited from UserData.
 */
using System.Web;

namespace DALBERA.Models
{
    public class CurrentLogIn:UserData
    {
        public static new string UserID
        {
            get
            {
                return (string)HttpContext.Current.Session["CURRENTUSERID"];
            }
            set
            {
                HttpContext.Current.Session["CURRENTUSERID"] = value;
            }
        }
    }
}
