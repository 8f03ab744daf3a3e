/*
 * Handles sign-in. The GET actions show the LogIn view with an empty UserData. The POST action
 * checks the submitted ID and password hash against USERLIST in PostgreSQL. On success it stores
 * the user in session state, records the login and redirects to the map page. On failure it blanks
 * the password and redisplays the form with a reason.
 */
using DALBERA.Models;
using log4net;
using PostgreSqlController.Postgresql;
using System;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Mvc;
using LOG = SupergeoUtility.LOG;
using Newtonsoft.Json;

namespace DALBERA.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            return View("LogIn", new UserData());
        }

        public ActionResult LogIn()
        {
            return View("LogIn", new UserData());
        }

        [HttpPost]
        public ActionResult LogIn(UserData loginuserdata)
        {
            // An empty ID or password fails before any database work.
            if (string.IsNullOrEmpty(loginuserdata.UserID) || string.IsNullOrEmpty(loginuserdata.UserPassword))
            {
                loginuserdata.UserPassword = string.Empty;
                loginuserdata.LogInFailReason = "帳號或密碼錯誤";
                LOG.NormalTextLog.Normal(loginuserdata.UserID + "," + loginuserdata.UserPassword + ",登入檢查失敗", null, "(System)");
                return View("LogIn", loginuserdata);
            }

            PostgreSqlAccess _pgdb =
                new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]);
            string encryptedPwd;
            // USER_PWD is compared as Base64 of the SHA-256 hash of the password's
            // Encoding.Default bytes, so stored values must be produced the same way; the 32-byte
            // hash becomes a 44-character string.
            using (SHA256 md5 = new SHA256CryptoServiceProvider())//建立一個SHA256物件
                encryptedPwd = Convert.ToBase64String(md5.ComputeHash(Encoding.Default.GetBytes(loginuserdata.UserPassword)));
            LOG.NormalTextLog.Normal(loginuserdata.UserID, null, "(System)");
            var queryCmd = new PostgreSqlCommand(@"select SNO,USER_NAME from USERLIST where USER_ID=@USERID and USER_PWD=@PWD");
            queryCmd.AddParameter("@USERID", loginuserdata.UserID);
            queryCmd.AddParameter("@PWD", encryptedPwd);
            var returnDataTable = _pgdb.ExecuteQuery(queryCmd);
            // No row means no user matches that ID and hash; the connection is disposed here
            // because this path returns early.
            if (returnDataTable.Rows.Count == 0)
            {
                loginuserdata.UserPassword = string.Empty;
                loginuserdata.LogInFailReason = "帳號或密碼錯誤";
                LOG.NormalTextLog.Normal(loginuserdata.UserID + ",登入檢查失敗", null, "(System)");
                _pgdb.Dispose();
                return View("LogIn", loginuserdata);
            }
            // The UDP address is stored only when both IP and port are given; otherwise earlier
            // session values stay.
            if (!string.IsNullOrWhiteSpace(loginuserdata.UDPIp) && !string.IsNullOrWhiteSpace(loginuserdata.UDPPort))
            {
                Session["UDPIP"] = loginuserdata.UDPIp;
                Session["UDPPORT"] = loginuserdata.UDPPort;
            }

            LOG.NormalTextLog.Normal(loginuserdata.UserID + "登入檢查過關", null, "(System)");

            //add loginFlag = 1: indicates that user login successfully and the UserID is valid
            DALBERA.Models.Common.WriteUserLog(loginuserdata.UserID, 1);

            LOG.NormalTextLog.Normal("目前登入者帳號是：" + loginuserdata.UserID + ",登入紀錄OK", null, "(System)");

            Session["CURRENTUSERID"] = loginuserdata.UserID;
            // If several rows match, the first row's name is used.
            Session["CURRENTUSERNAME"] = returnDataTable.Rows[0]["USER_NAME"].ToString();
            _pgdb.Dispose();

            return Redirect("../GISMAP/Map");
        }
    }
}
