/*
 * Action filter that runs before each decorated action. It reads the user id from the session and
 * looks it up in Userlist. A missing id, an unknown user, a user_status of 0 or any exception
 * redirects to the home page and returns early. Only a known, enabled user reaches the base call.
 */
using DALBERA.Models;
using System;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Web;
using System.Web.Mvc;
namespace DALBERA.Helpers
{
    public class UserAuthorize : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {

            string userid = string.Empty;
            try
            {
                userid = (string)context.HttpContext.Session["CURRENTUSERID"];
                //先判斷[身分驗證?]為false時，導向登入視窗
                if (string.IsNullOrEmpty(userid))
                {
                    userid = "您的登入驗證已失效，請重新登入!";
                    context.HttpContext.Response.Redirect("~/Home/Index");

                    return;
                }
                else
                {
                    // The query must run inside this block, because the context is disposed when
                    // the block ends.
                    using (SADMSDbContext db = new SADMSDbContext())
                    {
                        // The query is deferred, so Count() and First() each send it to the
                        // database, and an enabled user costs two round trips.
                        var d = from a in db.Userlist
                                where a.user_id == userid
                                select new
                                {
                                    a.user_id,
                                    a.user_status
                                };
                        //無資料
                        if (d.Count() == 0)
                        {
                            userid = "您的帳號不存在!";
                            context.HttpContext.Response.Redirect("~/Home/Index");
                            return;
                        }
                        //帳號未啟用
                        else if (d.First().user_status == 0)
                        {
                            userid = "您的帳號未啟用!";
                            context.HttpContext.Response.Redirect("~/Home/Index");
                            return;
                        }
                    }

                }

            }
            catch (Exception e)
            {
                userid = "您的登入驗證已失效，請重新登入!";
                context.HttpContext.Response.Redirect("~/Home/Index");
                return;
            }
            // Reached only when every check above has passed.
            base.OnActionExecuting(context);
        }
    }
}
