/*
 * Serves the GIS map page and the JSON endpoints behind it for a power-distribution map:
 * login-gated views, permission checks, equipment and alert lookups, and feeder load calculations.
 * Most actions open a PostgreSqlAccess from the PGSQLConnection app setting, run one or more
 * queries, and wrap the outcome in a FlagValue whose ProcessFlag marks success and whose
 * ProcessMessage carries text, often a JSON string the client must parse again. The connection is
 * disposed in a finally or using block. The session key CURRENTUSERID gates the map view, user
 * logging and permission checks, while UDPIP and UDPPORT, when present, register a UDP endpoint
 * with UDPWebSocket. GetPowerRate works from client-supplied device arrays, whereas GetPowerRateV2
 * reads the changeinfo table and calls getFeederfromTpclid and loadCalulator, each of which opens
 * its own connection per call.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using DALBERA.Models;
using PostgreSqlController.Postgresql;
using SupergeoUtility.LOG;
using SupergeoUtility.Utility;
using Newtonsoft.Json;

namespace DALBERA.Controllers
{
    /// <summary>
    /// Controller for the map screen; each action is independent and keeps no instance state, so
    /// everything shared between requests lives in Session, the database or MvcApplication.
    /// </summary>
    public class GisMapController : Controller
    {
        /// <summary>
        /// Parameterless map entry: with no user id in session it redirects to Home/Index,
        /// otherwise it renders the Map view with an empty FeederAllocation. LogOut calls it
        /// directly after clearing the session, so from there it always takes the redirect branch.
        /// </summary>
        public ActionResult Map()
        {
            NormalTextLog.Normal("檢查登入者帳號....");
            // The "as string" cast yields null for a missing key or a non-string value, so both
            // count as not logged in.
            if (string.IsNullOrEmpty(Session["CURRENTUSERID"] as string))
            {
                NormalTextLog.Normal("目前登入者帳號不存在。");
                return Redirect("~/Home/Index");
            }
            else
            {
                NormalTextLog.Normal("目前登入者帳號是：" + (Session["CURRENTUSERID"] as string));
                FeederAllocation fa = new FeederAllocation();
                return View("Map", fa);
            }
        }

        /// <summary>
        /// Resolves this machine's host name and returns the first IPv4 address in the order the
        /// resolver lists them; IPv6 entries are skipped, and the exception is thrown only when the
        /// list holds no IPv4 address at all.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            System.Net.IPHostEntry host;
            host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            foreach (System.Net.IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("No network adapters with an IPv4 address in the system!");
        }

        /// <summary>
        /// GET variant of the map entry that also carries a Method/Value pair into the view model,
        /// so the page can act on it after loading. It has the same login gate as the parameterless
        /// Map.
        /// </summary>
        [HttpGet]
        public ActionResult Map(string Method, string Value)
        {
            NormalTextLog.Normal("檢查登入者帳號....");
            if (string.IsNullOrEmpty(Session["CURRENTUSERID"] as string))
            {
                NormalTextLog.Normal("目前登入者帳號不存在。");
                return Redirect("~/Home/Index");
            }
            else
            {
                NormalTextLog.Normal("目前登入者帳號是：" + (Session["CURRENTUSERID"] as string));
                // A UDP endpoint is registered only when a UDP address was stored in the session;
                // the registration is keyed by the current user id.
                if (Session["UDPIP"] != null)
                {
                    // GetHostAddresses accepts either a literal IP or a host name; only the first
                    // resolved address is used. If nothing resolves, FirstOrDefault gives null and
                    // the IPEndPoint constructor throws, and this action has no catch.
                    IPAddress ipAddress = System.Net.Dns.GetHostAddresses((string)Session["UDPIP"]).FirstOrDefault();
                    // Convert.ToInt32 turns a missing UDPPORT (null) into port 0 rather than
                    // throwing.
                    IPEndPoint iPEndPoint = new IPEndPoint(ipAddress, Convert.ToInt32(Session["UDPPORT"]));
                    UDPWebSocket.addToClientPoints((string)Session["CURRENTUSERID"], iPEndPoint);
                }
                FeederAllocation fa = new FeederAllocation();
                fa.Method = Method;
                fa.Value = Value;
                return View("Map", fa);
            }
        }

        /// <summary>
        /// Logs the logout through Common.WriteUserLog with function id 2 when someone is logged
        /// in, clears every session key this controller reads, then hands off to Map(), which
        /// redirects because the user id is now null. Errors come back as a FlagValue holding the
        /// message and stack trace.
        /// </summary>
        [HttpPost]
        public ActionResult LogOut()
        {
            try
            {
                if (!string.IsNullOrEmpty(Session["CURRENTUSERID"] as string))
                {
                    Common.WriteUserLog(Session["CURRENTUSERID"] as string, 2);
                }
                // Clearing UDPIP and UDPPORT as well as the user keys stops the GET Map overload
                // from registering a UDP endpoint for this session again.
                Session["CURRENTUSERID"] = null;
                Session["CURRENTUSERNAME"] = null;
                Session["UDPIP"] = null;
                Session["UDPPORT"] = null;
                return Map();
            }
            catch (Exception ex)
            {
                NormalTextLog.ErrorOccur(ref ex);
                return Json(new FlagValue()
                {
                    ProcessMessage = ex.Message + "[StackTrace]" + ex.StackTrace,
                    ProcessFlag = false
                });
            }
        }

        /// <summary>
        /// Returns FSCLOOKUP rows flagged TOPOLOGY=1. Json.NET serializes the DataTable as an array
        /// of row objects keyed by column name, and that text becomes ProcessMessage, so the client
        /// decodes the FlagValue first and then the table.
        /// </summary>
        [HttpPost]
        public ActionResult GetEquipmentClassByTopology()
        {
            PostgreSqlAccess PSA = null;
            try
            {
                PSA = new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]);
                // The query has no parameters; TOPOLOGY=1 is the only filter.
                PostgreSqlCommand PreCMD = new PostgreSqlCommand("select LOOKUPID,FSC,DEVICENAME,TABLENAME from FSCLOOKUP where TOPOLOGY=1");
                DataTable EquipmentClassTable = PSA.ExecuteQuery(PreCMD);
                return Json(new FlagValue()
                {
                    ProcessFlag = true,
                    ProcessMessage = JsonConvert.SerializeObject(EquipmentClassTable)
                });
            }
            catch (Exception ex)
            {
                NormalTextLog.ErrorOccur(ref ex);
                return Json(new FlagValue()
                {
                    ProcessMessage = ex.Message + "[StackTrace]" + ex.StackTrace,
                    ProcessFlag = false
                });
            }
            finally { if (PSA != null)PSA.Dispose(); }
        }

        /// <summary>
        /// Returns the active entries from both ALERTLIST and FILTERLIST that carry a non-empty
        /// coordinate, merged into one table with common column names so the map can place them
        /// without knowing their source.
        /// </summary>
        [HttpPost]
        public ActionResult GetActivatingAlerts()
        {
            PostgreSqlAccess PSA = null;
            try
            {
                PSA = new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]);
                // Both halves alias their columns to the same names (ATIME, AKEY, SNAME, ENAME,
                // PNAME, REMARK, ALVL, ACOOR) so the UNION lines up column by column. Because this
                // is UNION rather than UNION ALL, rows identical in every column are returned
                // once.
                PostgreSqlCommand PreCMD = new PostgreSqlCommand("(select ALERT_TIME as ATIME,ALERT_KEY as AKEY,ALERT_SNAME as SNAME,ALERT_ENAME as ENAME,ALERT_PNAME as PNAME,ALERT_REMARK as REMARK,ALERT_LEVEL as ALVL,ALERT_COOR as ACOOR from ALERTLIST where(ALERT_STATUS=true)and(alert_coor IS NOT NULL AND length(alert_coor)>0))union(select FILTER_TIME as ATIME,FILTER_KEY as AKEY,FILTER_SNAME as SNAME,FILTER_ENAME as ENAME,FILTER_PNAME as PNAME,FILTER_REMARK as REMARK,FILTER_LEVEL as ALVL,FILTER_COOR as ACOOR from FILTERLIST where(FILTER_STATUS=true)and(filter_coor IS NOT NULL AND length(filter_coor)>0))");
                DataTable AlertTable = PSA.ExecuteQuery(PreCMD);
                return Json(new FlagValue()
                {
                    ProcessFlag = true,
                    ProcessMessage = JsonConvert.SerializeObject(AlertTable)
                });
            }
            catch (Exception ex)
            {
                NormalTextLog.ErrorOccur(ref ex);
                return Json(new FlagValue()
                {
                    ProcessMessage = ex.Message + "[StackTrace]" + ex.StackTrace,
                    ProcessFlag = false
                });
            }
            finally { if (PSA != null)PSA.Dispose(); }
        }

        /// <summary>
        /// Returns the AutoUpdateInterval app setting as text, or "10" when the setting is missing
        /// or empty. The value is passed through without parsing, so the client interprets its unit
        /// and format.
        /// </summary>
        [HttpPost]
        public ActionResult GetUpdateInterval()
        {
            return Json(new FlagValue()
            {
                ProcessFlag = true,
                ProcessMessage = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["AutoUpdateInterval"]) ? ConfigurationManager.AppSettings["AutoUpdateInterval"] : "10"
            });
        }

        /// <summary>
        /// Records a user action under FunctionID for the logged-in user. Without a session user it
        /// returns ProcessFlag false with "Not Login"; on success ProcessMessage is empty.
        /// </summary>
        [HttpPost]
        public ActionResult WriteUserLog(int FunctionID)
        {
            try
            {
                if (string.IsNullOrEmpty(Session["CURRENTUSERID"] as string))
                {
                    return Json(new FlagValue()
                    {
                        ProcessFlag = false,
                        ProcessMessage = "Not Login"
                    });
                }
                else
                {
                    Common.WriteUserLog((string)Session["CURRENTUSERID"], FunctionID);
                    return Json(new FlagValue()
                    {
                        ProcessFlag = true,
                        ProcessMessage = string.Empty
                    });
                }
            }
            catch (Exception ex)
            {
                NormalTextLog.ErrorOccur(ref ex);
                return Json(new FlagValue()
                {
                    ProcessMessage = ex.Message + "[StackTrace]" + ex.StackTrace,
                    ProcessFlag = false
                });
            }
        }

        /// <summary>
        /// Checks one permission for the session user. When nobody is logged in it still returns
        /// ProcessFlag true and puts the not-logged-in text in ProcessMessage, so callers must read
        /// the message rather than the flag. Otherwise ProcessMessage is "OK" or one of the refusal
        /// texts from RightCheck_Single.
        /// </summary>
        [HttpPost]
        public ActionResult RightCheck(int PermitID)
        {
            PostgreSqlAccess PSA = null;
            try
            {
                if (string.IsNullOrEmpty(Session["CURRENTUSERID"] as string))
                {
                    return Json(new FlagValue()
                    {
                        ProcessMessage = "未登入",
                        ProcessFlag = true
                    });
                }
                else
                {
                    // The connection is opened only after the login check, so an anonymous call
                    // never touches the database.
                    PSA = new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]);
                    return Json(new FlagValue()
                    {
                        ProcessFlag = true,
                        ProcessMessage = RightCheck_Single(PermitID, ref PSA)
                    });
                }
            }
            catch (Exception ex)
            {
                NormalTextLog.ErrorOccur(ref ex);
                return Json(new FlagValue()
                {
                    ProcessMessage = ex.Message + "[StackTrace]" + ex.StackTrace,
                    ProcessFlag = false
                });
            }
            finally { if (PSA != null)PSA.Dispose(); }
        }

        /// <summary>
        /// Checks several comma-separated permission ids with one shared connection and returns a
        /// hand-built JSON array. For example "3,,7" splits to ["3","7"] (empty entries dropped)
        /// and yields [{"PERMITID":3,"PERMITFLAG":"OK"},{"PERMITID":7,"PERMITFLAG":"OK"}] when both
        /// are granted. An empty string gives "[]"; a null argument throws on Split and ends in the
        /// catch with ProcessFlag false.
        /// </summary>
        [HttpPost]
        public ActionResult RightCheck_Multi(string PermitIDs)
        {
            PostgreSqlAccess PSA = null;
            try
            {
                if (string.IsNullOrEmpty(Session["CURRENTUSERID"] as string))
                {
                    return Json(new FlagValue()
                    {
                        ProcessMessage = "未登入",
                        ProcessFlag = true
                    });
                }
                else
                {
                    PSA = new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]);
                    List<string> Messages = new List<string>();
                    // RemoveEmptyEntries makes trailing or doubled commas harmless; whitespace
                    // around an id is not trimmed here.
                    string[] splitPermitIDs = PermitIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    int iTemp = -1;
                    // The whole list is rejected if any single entry fails int.TryParse; iTemp
                    // only serves as the out target and its value is never read.
                    if (splitPermitIDs.Where(x => !int.TryParse(x, out iTemp)).Count() > 0)
                    {
                        return Json(new FlagValue()
                        {
                            ProcessFlag = false,
                            ProcessMessage = "權限代碼中混雜有非數字字元。"
                        });
                    }
                    // int.Parse cannot fail at this point because every entry passed TryParse
                    // above.
                    int[] _PermitIDs = splitPermitIDs.Select(x => int.Parse(x)).ToArray();
                    // Each id calls RightCheck_Single, which re-reads USERLIST every time, so n
                    // ids cost up to 2n queries on the one connection.
                    foreach (int i in _PermitIDs)
                    {
                        // The id is written unquoted as a number and the check result as a quoted
                        // string; the array is assembled from these fragments by string joining
                        // rather than by a serializer.
                        Messages.Add("{\"PERMITID\":" + i + ",\"PERMITFLAG\":\"" + RightCheck_Single(i, ref PSA) + "\"}");
                    }
                    return Json(new FlagValue()
                    {
                        ProcessFlag = true,
                        ProcessMessage = "[" + string.Join(",", Messages) + "]"
                    });
                }
            }
            catch (Exception ex)
            {
                NormalTextLog.ErrorOccur(ref ex);
                return Json(new FlagValue()
                {
                    ProcessMessage = ex.Message + "[StackTrace]" + ex.StackTrace,
                    ProcessFlag = false
                });
            }
            finally { if (PSA != null)PSA.Dispose(); }
        }
        /// <summary>
        /// Locates a feeder: first confirms that FeederID exists as a CODETXT in CODELIST, and if
        /// it does, returns the TPCLID of the SUBSTATION whose ENGNAME equals the first two
        /// characters of the id. An unknown id returns ProcessFlag false with "No FeederID".
        /// </summary>
        [HttpPost]
        public ActionResult PositioningUsingFeeder(string FeederID)
        {
            PostgreSqlAccess PSA = null;
            try
            {
                NormalTextLog.Normal("饋線編號：" + FeederID + ",準備開始饋線編號定位流程");
                PSA = new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]);

                PostgreSqlCommand TPCLIDWithCodeListCMD = new PostgreSqlCommand("select CODENUM from CODELIST where CODETXT=@FEEDERID");
                TPCLIDWithCodeListCMD.AddParameter("@FEEDERID", FeederID);
                // Only the existence of a row matters here; the CODENUM value is not used.
                if (PSA.ExecuteQuery(TPCLIDWithCodeListCMD).Rows.Count == 0)
                {
                    NormalTextLog.Normal("饋線編號：" + FeederID + ",檢查不存在");
                    return Json(new FlagValue()
                    {
                        ProcessMessage = "No FeederID",
                        ProcessFlag = false
                    });
                }
                else
                {
                    NormalTextLog.Normal("饋線編號：" + FeederID + ",檢查存在,PASS");
                    PostgreSqlCommand TPCLIDCMD = new PostgreSqlCommand("select TPCLID from SUBSTATION where ENGNAME=@FEEDERID");
                    // The parameter is named @FEEDERID but is bound to the two-character prefix;
                    // for example "AB1234" looks up ENGNAME "AB". An id shorter than two
                    // characters makes Substring throw, and a prefix with no SUBSTATION row makes
                    // Rows[0] throw; both end in the catch with ProcessFlag false.
                    TPCLIDCMD.AddParameter("@FEEDERID", FeederID.Substring(0, 2));
                    return Json(new FlagValue()
                    {
                        ProcessFlag = true,
                        ProcessMessage = PSA.ExecuteQuery(TPCLIDCMD).Rows[0][0].ToString()
                    });
                }
            }
            catch (Exception ex)
            {
                NormalTextLog.ErrorOccur(ref ex);
                return Json(new FlagValue()
                {
                    ProcessMessage = ex.Message + "[StackTrace]" + ex.StackTrace,
                    ProcessFlag = false
                });
            }
            finally { if (PSA != null)PSA.Dispose(); }
        }

        /// <summary>
        /// Lists every equipment class as a JSON array of {"DEVICENAME":..,"FSC":..} objects built
        /// by string concatenation, with both values written as strings. The using block disposes
        /// the connection even on the early returns inside it.
        /// </summary>
        [HttpPost]
        public ActionResult GetEquipmentClasses()
        {
            try
            {
                NormalTextLog.Normal("資料庫連接字串：" + ConfigurationManager.AppSettings["PGSQLConnection"] + ",準備撈設備類別");
                using (PostgreSqlAccess PSA = new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]))
                {
                    PostgreSqlCommand CMD = new PostgreSqlCommand("select DEVICENAME,FSC from FSCLOOKUP");

                    // Each DataRow becomes one object literal; FSC is quoted too, so the client
                    // receives it as text and not as a number.
                    string[] EquipmentClasses = PSA.ExecuteQuery(CMD).Rows.Cast<DataRow>().Select(x => "{\"DEVICENAME\":\"" + x["DEVICENAME"].ToString() + "\",\"FSC\":\"" + x["FSC"].ToString() + "\"}").ToArray();
                    string Message = "[" + string.Join(",", EquipmentClasses) + "]";
                    NormalTextLog.Normal("設備類別資訊取得完成");
                    return Json(new FlagValue()
                    {
                        ProcessFlag = true,
                        ProcessMessage = Message
                    });
                }
            }
            catch (Exception ex)
            {
                NormalTextLog.ErrorOccur(ref ex);
                return Json(new FlagValue()
                {
                    ProcessMessage = ex.Message + "[StackTrace]" + ex.StackTrace,
                    ProcessFlag = false
                });
            }
        }

        /// <summary>
        /// Lists equipment of one class on one feeder: FeederID is mapped to its CODENUM through
        /// CODELIST, CONNECTIVITY supplies the UFIDs whose FDR1 equals that code and whose FSC
        /// matches, and each UFID is expanded by GetEquipmentInfo on the same connection.
        /// ProcessMessage is a JSON array of JSON strings, for example ["{...}","{...}"] for two
        /// devices, so each element needs its own decode.
        /// </summary>
        [HttpPost]
        public ActionResult ExecuteFeederQuery(string FeederID, int FSC)
        {
            PostgreSqlAccess PSA = null;
            try
            {
                NormalTextLog.Normal("FSC=" + FSC.ToString() + ",饋線編號=" + FeederID);
                PSA = new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]);
                PostgreSqlCommand TPCLIDWithCodeListCMD = new PostgreSqlCommand("select CODENUM from CODELIST where CODETXT=@FEEDERID");
                TPCLIDWithCodeListCMD.AddParameter("@FEEDERID", FeederID);
                DataTable TPCLIDWithCodeListTable = PSA.ExecuteQuery(TPCLIDWithCodeListCMD);
                if (TPCLIDWithCodeListTable.Rows.Count == 0)
                {
                    NormalTextLog.Normal("饋線編號=" + FeederID + ",找不到對應饋線代碼");
                    return Json(new FlagValue()
                    {
                        ProcessFlag = false,
                        ProcessMessage = "饋線編號錯誤"
                    });
                }
                else
                {
                    // Only the first CODELIST match is used when the same text maps to several
                    // codes; a non-integer CODENUM throws and ends in the catch.
                    int _TPCLID = int.Parse(TPCLIDWithCodeListTable.Rows[0][0].ToString());
                    NormalTextLog.Normal("饋線編號=" + FeederID + ",找到對應饋線代碼=" + _TPCLID.ToString());
                    PostgreSqlCommand CMD = new PostgreSqlCommand("select UFID from CONNECTIVITY where FDR1=@CODENUM and FSC=@FSC");
                    CMD.AddParameter("@CODENUM", _TPCLID);
                    CMD.AddParameter("@FSC", FSC);
                    // UFIDs are read from the first column and parsed as int; a non-numeric value
                    // fails the whole request.
                    int[] UFIDArray = PSA.ExecuteQuery(CMD).Rows.Cast<DataRow>().Select(dr => int.Parse(dr[0].ToString())).ToArray();
                    List<string> Result = new List<string>();
                    foreach (int i in UFIDArray)
                    {
                        // FSC is passed as the TID argument and the UFID as the OID, and FeederID
                        // is forwarded so the equipment lookup can use it.
                        Result.Add(GetEquipmentInfo(FSC, i, ref PSA, FeederID));
                    }


                    return Json(new FlagValue()
                    {
                        ProcessFlag = true,
                        ProcessMessage = JsonConvert.SerializeObject(Result.ToArray())
                    });
                }
            }
            catch (Exception ex)
            {
                NormalTextLog.ErrorOccur(ref ex);
                return Json(new FlagValue()
                {
                    ProcessMessage = ex.Message + "[StackTrace]" + ex.StackTrace,
                    ProcessFlag = false
                });
            }
            finally { if (PSA != null)PSA.Dispose(); }
        }

        /// <summary>
        /// Expects a JSON rectangular array whose rows are [TID, OID] pairs, such as
        /// [[108,5],[114,9]], which is logged as "(108,5)&amp;(114,9)". The info for all pairs is
        /// gathered on one connection by the array overload of GetEquipmentInfo. Unlike the other
        /// actions, its catch returns the error without writing it to NormalTextLog.
        /// </summary>
        [HttpPost]
        public ActionResult GetGroupedInfoWindowData(string Json2DIntArray)
        {
            try
            {
                int[,] _Json2DIntArray = JsonConvert.DeserializeObject<int[,]>(Json2DIntArray);
                List<string> tmp = new List<string>();
                // GetLength(0) is the number of pairs; only the first two columns of each row are
                // read.
                for (int i = 0; i < _Json2DIntArray.GetLength(0); i++)
                {
                    tmp.Add("(" + _Json2DIntArray[i, 0] + "," + _Json2DIntArray[i, 1] + ")");
                }
                NormalTextLog.Normal("收到的TID,OID組合：" + string.Join("&", tmp));
                // The array of per-device JSON strings is serialized again, giving the same
                // double-encoded shape as ExecuteFeederQuery.
                return Json(new FlagValue()
                {
                    ProcessFlag = true,
                    ProcessMessage = JsonConvert.SerializeObject(GetEquipmentInfo(_Json2DIntArray))
                });
            }
            catch (Exception ex)
            {
                return Json(new FlagValue()
                {
                    ProcessFlag = false,
                    ProcessMessage = ex.Message + "[StackTrace]" + ex.StackTrace
                });
            }

        }

        /// <summary>
        /// Returns real-time readings for the equipment identified by the coordinate string,
        /// delegating the lookup to EquipmentInfo.GetRealtimeData on a connection that this action
        /// opens and disposes.
        /// </summary>
        [HttpPost]
        public ActionResult GetEquipmentRealtimeData(string MelvolioCoordinate)
        {
            PostgreSqlAccess PSA = null;
            try
            {
                NormalTextLog.Normal("資料庫連接字串：" + ConfigurationManager.AppSettings["PGSQLConnection"] + ",傳入圖號坐標=" + MelvolioCoordinate);
                PSA = new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]);
                string Result = JsonConvert.SerializeObject(EquipmentInfo.GetRealtimeData(MelvolioCoordinate, ref PSA));
                return Json(new FlagValue()
                {
                    ProcessFlag = true,
                    ProcessMessage = Result
                });
            }
            catch (Exception ex)
            {
                NormalTextLog.ErrorOccur(ref ex);
                return Json(new FlagValue()
                {
                    ProcessMessage = ex.Message + "[StackTrace]" + ex.StackTrace,
                    ProcessFlag = false
                });
            }
            finally { if (PSA != null)PSA.Dispose(); }
        }

        /// <summary>
        /// Returns the info for a single TID/OID pair. Here ProcessMessage is the equipment JSON
        /// itself, encoded once, unlike the grouped variant.
        /// </summary>
        [HttpPost]
        public ActionResult GetInfoWindowData(int TID, int OID)
        {
            PostgreSqlAccess PSA = null;
            try
            {
                NormalTextLog.Normal("資料庫連接字串：" + ConfigurationManager.AppSettings["PGSQLConnection"] + ",傳入TID=" + TID + ",OID=" + OID);

                PSA = new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]);
                string EquipmentInfo = GetEquipmentInfo(TID, OID, ref PSA);

                return Json(new FlagValue()
                {
                    ProcessFlag = true,
                    ProcessMessage = EquipmentInfo
                });
            }
            catch (Exception ex)
            {
                NormalTextLog.ErrorOccur(ref ex);
                return Json(new FlagValue()
                {
                    ProcessMessage = ex.Message + "[StackTrace]" + ex.StackTrace,
                    ProcessFlag = false
                });
            }
            finally { if (PSA != null)PSA.Dispose(); }
        }
		
		/// <summary>
		/// GET endpoint that estimates cut-off load per feeder from the changeinfo table. Rows
		/// whose remark is one of the two detected-open states are kept, grouped by feeder, and
		/// each feeder's load comes from loadCalulator. The response is a one-element list holding
		/// message, the per-feeder array and the total. AllowGet is needed because MVC refuses JSON
		/// results for GET requests by default.
		/// </summary>
		[HttpGet]
		public JsonResult GetPowerRateV2()
		{
			PostgreSqlAccess PSA = null;
			List<data> _changeInfoList = new List<data>();
			
			try
			{
				PSA = new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]);
				PostgreSqlCommand CMD = new PostgreSqlCommand("select equipname,pointname,remark from changeinfo");
				DataTable ChangeTable = PSA.ExecuteQuery(CMD);
				// With no change rows, the normal response shape is returned with an empty feeder
				// array and a total of 0, so the client need not handle a special case.
				if(ChangeTable.Rows.Count == 0)
				{
					List<obj> _null = new List<obj>();
					List<feederpowerratearray> _null2 = new List<feederpowerratearray>();
					_null.Add(new obj()
					{
						message = "success",
						feederpowerratearray = _null2,
						totalpowerrate = 0
					});
					return Json(_null, JsonRequestBehavior.AllowGet);
				}
				else
				{
					// Each row opens further connections through getFeederfromTpclid and
					// loadCalulator; the connection opened by this action is used only for the
					// changeinfo query.
					for(int i = 0; i < ChangeTable.Rows.Count; i++)
					{
						string PointName = ChangeTable.Rows[i]["pointname"].ToString();
						string EquipName = ChangeTable.Rows[i]["equipname"].ToString();
						string RemarkStatus = ChangeTable.Rows[i]["remark"].ToString();
						// For a "CB ON/OFF" point the name is the third space-separated token of
						// equipname; otherwise it is everything before the first '-'. For example
						// "P Q R123 S" gives "R123", and "W123-S01X" gives "W123". A CB name with
						// fewer than three tokens, or another name without '-', throws here
						// (Remove(-1) is out of range), and the whole request falls into the
						// catch.
						string targetName = PointName == "CB ON/OFF" ? EquipName.Split(' ')[2] : EquipName.Remove(EquipName.IndexOf('-'));
						// The loop id is the three characters right after the first '-', e.g.
						// "S01" from "W123-S01X"; CB rows get an empty loop id.
						string loopId = PointName == "CB ON/OFF" ? "" : EquipName.Substring(EquipName.IndexOf('-') + 1, 3);
						// CB rows use the token itself as the feeder; all other rows resolve the
						// feeder through ftulist, and an empty result drops the row at the next
						// check.
						string targetFeeder = PointName == "CB ON/OFF" ? EquipName.Split(' ')[2] : getFeederfromTpclid(targetName);
						// Rows are kept only when a feeder was found and the remark is one of the
						// two open-state texts; every other row is ignored.
						if(!string.IsNullOrEmpty(targetFeeder) && (RemarkStatus == "偵測:切開" || RemarkStatus == "偵測:OFF"))
							_changeInfoList.Add(new data()
							{
								feedername = targetFeeder,
								equipname = targetName,
								loopid = loopId,
								remark = RemarkStatus
							});
					}
					// GroupBy in LINQ to Objects keeps groups in order of first appearance, so
					// feeders are reported in the order their first change row appeared.
					List<data> _changeInfoList_dis = _changeInfoList.GroupBy(x => x.feedername).Select(g => g.First()).ToList();
					List<feederpowerratearray> _tmpObj = new List<feederpowerratearray>();
					double _totalpowerrate = 0;
					for(int i = 0; i < _changeInfoList_dis.Count; i++)
					{
						List<double> _feederRateList = new List<double>();
						List<data> _filterlist = _changeInfoList.Where(x => x.feedername == _changeInfoList_dis[i].feedername).ToList();
						int _tmp_leninfo = _filterlist.Count();
						double _feederrate = 0;
						// With one change on a feeder, the feeder's rate is simply that device's
						// load.
						if(_tmp_leninfo == 1)
						{
							string _tmp_eqid = _filterlist[0].equipname;
							string _tmp_loopid = _filterlist[0].loopid;
							_feederrate = loadCalulator(_tmp_eqid,_tmp_loopid);
						}
						else
						{
							// With several changes, the list is re-sorted in descending order
							// after each add and the inner loop recomputes the rate from scratch,
							// so only the last pass counts: the largest load minus all the others.
							// For loads 50, 30 and 10 the rate is 50-30-10 = 10; for 20, 15 and 10
							// it is -5.
							for(int j = 0; j < _filterlist.Count; j++)
							{
								string _tmp_eqid = _filterlist[j].equipname;
								string _tmp_loopid = _filterlist[j].loopid;
								_feederRateList.Add(loadCalulator(_tmp_eqid,_tmp_loopid));
								_feederRateList = _feederRateList.OrderByDescending(item => item).ToList();
								for(int k=0;k<_feederRateList.Count;k++)
								{
									if(k == 0)
										_feederrate = _feederRateList[0];
									else
										_feederrate -= _feederRateList[k];
								}
							}
						}
						// Each feeder's rate is rounded to two decimals before it goes into the
						// response.
						_tmpObj.Add(new feederpowerratearray()
						{
							feedername = _changeInfoList_dis[i].feedername,
							feederpowerrate = Math.Round(_feederrate,2)
						});
						// The total adds the already rounded per-feeder values and is rounded once
						// more at the end, e.g. 1.234 and 2.346 contribute 1.23 + 2.35 = 3.58.
						_totalpowerrate += Math.Round(_feederrate,2);
					}
					List<obj> _result = new List<obj>();
					_result.Add(new obj()
					{
						message = "success",
						feederpowerratearray = _tmpObj,
						totalpowerrate = Math.Round(_totalpowerrate,2)
					});
					return Json(_result, JsonRequestBehavior.AllowGet);
				}
			}
			catch(Exception ex)
			{
				// Errors are returned as a plain JSON string rather than the list shape, so the
				// client tells failure from success by the type of the payload.
				return Json(ex.Message + "[StackTrace]" + ex.StackTrace, JsonRequestBehavior.AllowGet);
			}
			finally{if(PSA != null) PSA.Dispose();}
		}

        /// <summary>
        /// Looks up the codetxt1 of the first ftulist row with the given tpclid and returns empty
        /// text when none exists; the query runs a second time to read the value. There is no
        /// catch, so database errors surface in the caller's handler, and the connection is opened
        /// and disposed per call.
        /// </summary>
        public string getFeederfromTpclid(string tpclid)
        {
            string result = string.Empty;
            PostgreSqlAccess PSA = null;
            try
            {
                PSA = new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]);
                PostgreSqlCommand CMD = new PostgreSqlCommand("select codetxt1 from ftulist where tpclid = @tpclid");
                CMD.AddParameter("@tpclid",tpclid);
                if(PSA.ExecuteQuery(CMD).Rows.Count != 0)
                    result = PSA.ExecuteQuery(CMD).Rows[0]["codetxt1"].ToString();
                return result;
            }
            finally { if (PSA != null)PSA.Dispose(); }
        }

        /// <summary>
        /// Computes one device's load from its latest non-zero readings in ai_record. A
        /// four-character name takes the fcbi/fcbv branch; any other name is looked up in
        /// castinfo_ftu, where the switchno length selects between a six-point and a twelve-point
        /// reading set. A reading with no non-zero value leaves Rows empty, and Rows[0] throws to
        /// the caller.
        /// </summary>
        public double loadCalulator(string eqName,string loopid)
        {
            PostgreSqlAccess PSA = null;
            double result = 0;
            try
            {
                PSA = new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]);
                // The branch is chosen only by name length: "W123" takes this branch, while a
                // five-character name goes to the castinfo_ftu branch.
                if(eqName.Length == 4)
                {
                    // The subquery takes the ai_record keys listed in fcbi for this nickname;
                    // unikey is cast to text to compare with that column, and ordering by time
                    // descending with limit 1 returns the newest non-zero value.
                    PostgreSqlCommand CMD_AIAMPR = new PostgreSqlCommand("select datavalue from public.ai_record where unikey::text in (select ai_ampr from fcbi where nickname = @eqName) and datavalue != 0 order by time desc limit 1");
                    CMD_AIAMPR.AddParameter("@eqName",eqName);
                    double aiampr = Convert.ToDouble(PSA.ExecuteQuery(CMD_AIAMPR).Rows[0]["datavalue"].ToString());
                
                    PostgreSqlCommand CMD_AIAMPS = new PostgreSqlCommand("select datavalue from public.ai_record where unikey::text in (select ai_amps from fcbi where nickname = @eqName) and datavalue != 0 order by time desc limit 1");
                    CMD_AIAMPS.AddParameter("@eqName",eqName);
                    double aiamps = Convert.ToDouble(PSA.ExecuteQuery(CMD_AIAMPS).Rows[0]["datavalue"].ToString());

                    PostgreSqlCommand CMD_AIAMPT = new PostgreSqlCommand("select datavalue from public.ai_record where unikey::text in (select ai_ampt from fcbi where nickname = @eqName) and datavalue != 0 order by time desc limit 1");
                    CMD_AIAMPT.AddParameter("@eqName",eqName);
                    double aiampt = Convert.ToDouble(PSA.ExecuteQuery(CMD_AIAMPT).Rows[0]["datavalue"].ToString());

                    // The voltage column name is quoted because it is mixed-case, and PostgreSQL
                    // folds unquoted identifiers to lower case.
                    PostgreSqlCommand CMD_FCBV = new PostgreSqlCommand("select datavalue from public.ai_record where unikey::text in (select \"AI_Volt\" from fcbv where nickname = @eqName) and datavalue != 0 order by time desc limit 1");
                    CMD_FCBV.AddParameter("@eqName",eqName);
                    double fcbv = Convert.ToDouble(PSA.ExecuteQuery(CMD_FCBV).Rows[0]["datavalue"].ToString());

                    // Load is the sum of the three phase currents times the single voltage,
                    // rounded to two decimals; for example (100 + 110 + 90) × 11.4 = 3420.
                    result = Math.Round((aiampr + aiamps + aiampt) * fcbv,2);
                }
                else
                {
                    PostgreSqlCommand CMD_switchno = new PostgreSqlCommand("select switchno from castinfo_ftu where coordinate = @eqName");
                    CMD_switchno.AddParameter("@eqName",eqName);
                    // A switchno longer than three characters selects type 4, otherwise type 2;
                    // for example "123" gives 2 and "1234" gives 4. Only the first castinfo_ftu
                    // row matching the coordinate is consulted.
                    int ftutype = (PSA.ExecuteQuery(CMD_switchno).Rows[0]["switchno"].ToString()).Length > 3 ? 4 : 2;
                    if(ftutype == 2)
                    {
                        // Type 2 reads six points, three voltages and three phase currents, one
                        // query each on the shared connection.
                        List<string> _col = new List<string>(){"左側幹線電壓(Va1)","左側幹線電壓(Vb1)","左側幹線電壓(Vc1)","A相電流","B相電流","C相電流"};
                        double l_va1=0,l_vb1=0,l_vc1=0,l_a=0,l_b=0,l_c=0;
                        for(int i=0;i<_col.Count;i++)
                        {
                            string _point = _col[i];
                            // The LIKE pattern wraps the name in %, so any configai equipname that
                            // contains it matches, and the newest non-zero value across all those
                            // matches wins.
                            PostgreSqlCommand CMD = new PostgreSqlCommand("select datavalue from public.ai_record where unikey in (select unikey from public.configai where equipname like @eqName and pointname = @pointname) and datavalue != 0 order by time desc limit 1");
                            CMD.AddParameter("@eqName", "%" + eqName + "%");
                            CMD.AddParameter("@pointname", _point);
                            DataTable tmp_DT = PSA.ExecuteQuery(CMD);
                            switch(_point)
                            {
                                case "左側幹線電壓(Va1)":
                                    l_va1 = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "左側幹線電壓(Vb1)":
                                    l_vb1 = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "左側幹線電壓(Vc1)":
                                    l_vc1 = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "A相電流":
                                    l_a = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "B相電流":
                                    l_b = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "C相電流":
                                    l_c = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                            }
                        }
                        // Load is (Va×Ia + Vb×Ib + Vc×Ic) / √3, rounded; with every voltage at
                        // 11.4 and every current at 100 that is 3420 / 1.732… ≈ 1974.54.
                        result = Math.Round(((l_va1 * l_a) + (l_vb1 * l_b) + (l_vc1 * l_c)) / Math.Sqrt(3),2);
                    }
                    else
                    {
                        // Type 4 reads twelve points, voltages and currents for a left and a right
                        // side, with the same newest non-zero query per point.
                        List<string> _col = new List<string>(){"左路幹線電壓(Va1)","左路幹線電壓(Vb1)","左路幹線電壓(Vc1)","右路幹線電壓(Va2)","右路幹線電壓(Vb2)","右路幹線電壓(Vc2)","左路幹線A相電流","左路幹線B相電流","左路幹線C相電流","右路幹線A相電流","右路幹線B相電流","右路幹線C相電流"};
                        double l_va1=0,l_vb1=0,l_vc1=0,r_va1=0,r_vb1=0,r_vc1=0,l_a=0,l_b=0,l_c=0,r_a=0,r_b=0,r_c=0;
                        for(int i=0;i<_col.Count;i++)
                        {
                            string _point = _col[i];
                            PostgreSqlCommand CMD = new PostgreSqlCommand("select datavalue from public.ai_record where unikey in (select unikey from public.configai where equipname like @eqName and pointname = @pointname) and datavalue != 0 order by time desc limit 1");
                            CMD.AddParameter("@eqName", "%" + eqName + "%");
                            CMD.AddParameter("@pointname", _point);
                            DataTable tmp_DT = PSA.ExecuteQuery(CMD);
                            switch(_point)
                            {
                                case "左路幹線電壓(Va1)":
                                    l_va1 = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "左路幹線電壓(Vb1)" :
                                    l_vb1 = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "左路幹線電壓(Vc1)" :
                                    l_vc1 = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "右路幹線電壓(Va2)" :
                                    r_va1 = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "右路幹線電壓(Vb2)" :
                                    r_vb1 = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "右路幹線電壓(Vc2)" :
                                    r_vc1 = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "左路幹線A相電流":
                                    l_a = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "左路幹線B相電流":
                                    l_b = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "左路幹線C相電流":
                                    l_c = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "右路幹線A相電流":
                                    r_a = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "右路幹線B相電流":
                                    r_b = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                                case "右路幹線C相電流":
                                    r_c = Convert.ToDouble(tmp_DT.Rows[0]["datavalue"].ToString());
                                    break;
                            }
                        }
                        // Both sides are computed with the same formula as type 2, and the loop id
                        // then decides which one is returned.
                        double l_power = Math.Round(((l_va1 * l_a) + (l_vb1 * l_b) + (l_vc1 * l_c)) / Math.Sqrt(3),2);
                        double r_power = Math.Round(((r_va1 * r_a) + (r_vb1 * r_b) + (r_vc1 * r_c)) / Math.Sqrt(3),2);
                        // "S01" returns the left power and "S04" the right; any other loop id
                        // leaves the result at 0.
                        if(loopid == "S01")
                            result = l_power;
                        else if(loopid == "S04")
                            result = r_power;
                    }
                }
                return result;
            }
            finally { if (PSA != null)PSA.Dispose(); }
        }

        /// <summary>
        /// Estimates the load of an outage section from a JSON jagged int array whose entries hold
        /// [FSC, UFID, section flag, feeder line]. Entries with flag 99 or -1 are used. Class 108
        /// entries add breaker power readings; class 114 entries are grouped by feeder line and
        /// reduced to a largest load and a remainder per line. Both results accumulate into one
        /// Powers value, returned as JSON in ProcessMessage.
        /// </summary>
        [HttpPost]
        public ActionResult GetPowerRate(string JsonTmp_DVS)
        {
            // √3 is computed once and shared by every three-phase formula below.
            double _sqrt = Math.Sqrt(3);
            PostgreSqlAccess PSA = null;
            try
            {
                #region RVcbreak

                PSA = new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]);
                int[][] _JTMP_DVS = JsonConvert.DeserializeObject<int[][]>(JsonTmp_DVS);
                // PowerResult starts at zero and every contribution is combined into it with
                // Powers addition.
                Powers PowerResult = new Powers(0, 0);

                #region FSC000108

                #region Step1:查詢該FSC類別的表名(選擇斷路器:108)

                PostgreSqlCommand SearchTableNameCMD = new PostgreSqlCommand("select TABLENAME from FSCLOOKUP where FSC=108");
                // FSCLOOKUP must contain a row for class 108; otherwise Rows[0] throws and the
                // request returns ProcessFlag false.
                string TableName = PSA.ExecuteQuery(SearchTableNameCMD).Rows[0]["TABLENAME"].ToString();

                #endregion Step1:查詢該FSC類別的表名

                #region Step2:查詢UFID類別的負載量

                // An entry with fewer than three elements throws IndexOutOfRangeException here and
                // fails the request.
                List<int[]> TargetList_108 = _JTMP_DVS.Where(x => x[0] == 108 && (x[2] == 99 || x[2] == -1)).ToList();

                //有FSC000108及該點區段是99的,才需要撈DB;不存在則不需要撈DB
                if (TargetList_108.Count > 0)
                {
                    #region Step 2.1:依所有FSC000108類別的UFID來找該FSC類別所有的饋線變電所代號(均為TPCLID)

                    // UFIDs come from integer-typed JSON, so the fragments contain only digits;
                    // two entries with UFIDs 5 and 9 produce "where(FSC=108 and UFID=5)or(FSC=108
                    // and UFID=9)", which parses because the parentheses separate the keywords.
                    List<string> SearchFSC108CMD_List = TargetList_108.Select(x => "(FSC=108 and UFID=" + x[1].ToString() + ")").ToList();
                    PostgreSqlCommand SearchFSC108CMD = new PostgreSqlCommand("select FSC,UFID,FDR1 from CONNECTIVITY where" + string.Join("or", SearchFSC108CMD_List));
                    DataTable FSC108Table = PSA.ExecuteQuery(SearchFSC108CMD);
                    //在CONNECTIVITY撈到的饋線變電所結果，直接轉換成代號
                    PostgreSqlCommand SearchTPCLIDCMD = new PostgreSqlCommand("select CODENUM,CODETXT from CODELIST where CODENUM in(" + string.Join(",", FSC108Table.Rows.Cast<DataRow>().Select(dr => dr["FDR1"].ToString()).DefaultIfEmpty("null")) + ")");
                    DataTable TPCLIDTable = PSA.ExecuteQuery(SearchTPCLIDCMD);
                    // CODETXT is added as a new column so every connectivity row carries its
                    // feeder text for the next join; a code with no CODELIST entry gets empty
                    // text.
                    FSC108Table.Columns.Add("CODETXT", typeof(string));
                    for (int i = 0; i < FSC108Table.Rows.Count; i++)
                    {
                        string[] TargetTPCLID = TPCLIDTable.Rows.Cast<DataRow>().Where(dr => dr["CODENUM"].ToString() == FSC108Table.Rows[i]["FDR1"].ToString()).Select(dr => dr["CODETXT"].ToString()).ToArray();
                        FSC108Table.Rows[i]["CODETXT"] = TargetTPCLID.Length > 0 ? TargetTPCLID[0] : string.Empty;
                    }

                    #endregion Step 2.1:依所有FSC000108類別的UFID來找該FSC類別所有的饋線變電所代號(均為TPCLID)

                    #region Step 2.2:查詢該饋變號的設備分類與饋線顯示屬性

                    // Distinct feeder texts are bound as numbered parameters @NICKNAME0,
                    // @NICKNAME1 and so on; with none, the list becomes "in(null)".
                    string[] TPCLIDArray = TPCLIDTable.Rows.Cast<DataRow>().Select(dr => dr["CODETXT"].ToString()).Distinct().ToArray();
                    PostgreSqlCommand SearchCastInfoFeedCMD = new PostgreSqlCommand("select NICKNAME,EQUIPNAME from CASTINFO_FEED where NICKNAME in(" + string.Join(",", TPCLIDArray.Select((x, n) => "@NICKNAME" + n).DefaultIfEmpty("null")) + ")");
                    for (int p = 0; p < TPCLIDArray.Length; p++)
                    {
                        SearchCastInfoFeedCMD.AddParameter("@NICKNAME" + p, TPCLIDArray[p]);
                    }
                    DataTable CastInfoFeedTable = PSA.ExecuteQuery(SearchCastInfoFeedCMD);

                    // EQUIPNAME is attached from CASTINFO_FEED by matching NICKNAME to the row's
                    // CODETXT, taking the first match or empty text.
                    FSC108Table.Columns.Add("EQUIPNAME", typeof(string));
                    //饋線名稱併入TABLE中,查詢則要用到該饋線名稱
                    for (int i = 0; i < FSC108Table.Rows.Count; i++)
                    {
                        string[] _TMP_EQNAME = CastInfoFeedTable.Rows.Cast<DataRow>().Where(dr => dr["NICKNAME"].ToString() == FSC108Table.Rows[i]["CODETXT"].ToString()).Select(dr => dr["EQUIPNAME"].ToString()).ToArray();
                        FSC108Table.Rows[i]["EQUIPNAME"] = _TMP_EQNAME.Length > 0 ? _TMP_EQNAME[0] : string.Empty;
                    }

                    #endregion Step 2.2:查詢該饋變號的設備分類與饋線顯示屬性

                    #region Step 2.3:查詢FSC000108下的所有開關且於該饋線名稱下的斷路器SE_FSC為何的資料進來加總此停電區段所需的下游負載總量

                    // One LIKE pattern per CASTINFO_FEED equipname; with no names the condition
                    // becomes "(false)" and the power query returns nothing.
                    string[] _EqTPCLID = CastInfoFeedTable.Rows.Cast<DataRow>().Select(x => x["EQUIPNAME"].ToString()).ToArray();
                    string CAWhere = string.Join("or", _EqTPCLID.Select((x, n) => "(CA.EQUIPNAME like @EQUIPNAME" + n + ")").DefaultIfEmpty("false"));
                    // The inner query takes each unikey's largest datavalue over its whole
                    // history, and only configai points whose name contains 瓦 are kept.
                    PostgreSqlCommand SearchPowerCMD = new PostgreSqlCommand("select CA.EQUIPNAME,CA.UNIKEY,RA.DATAVALUE from (SELECT unikey,max(datavalue)AS datavalue FROM ai_record GROUP BY unikey) RA left join PUBLIC.CONFIGAI CA on RA.UNIKEY=CA.UNIKEY where (" + CAWhere + ")and CA.POINTNAME like '%瓦%'");
                    for (int p = 0; p < _EqTPCLID.Length; p++)
                    {
                        SearchPowerCMD.AddParameter("@EQUIPNAME" + p, "%" + _EqTPCLID[p] + "%");
                    }
                    // The SQL and both intermediate tables are written to the GetPowerRate log so
                    // a wrong total can be traced.
                    NormalTextLog.Normal(SearchPowerCMD.CommandBody, "GetPowerRate");
                    DataTable PowerTable = PSA.ExecuteQuery(SearchPowerCMD);
                    NormalTextLog.Normal(JsonConvert.SerializeObject(FSC108Table), "GetPowerRate");
                    NormalTextLog.Normal(JsonConvert.SerializeObject(PowerTable), "GetPowerRate");
                    FSC108Table.Columns.Add("DATAVALUE", typeof(double));
                    double _PowerResult = 0;
                    // Each connectivity row takes the first power row whose EQUIPNAME contains its
                    // own; a row whose EQUIPNAME is empty matches every power row and takes the
                    // first one's value. Rows with no match count as 0.
                    for (int i = 0; i < FSC108Table.Rows.Count; i++)
                    {
                        double[] DV_Result = PowerTable.Rows.Cast<DataRow>().Where(dr => dr["EQUIPNAME"].ToString().Contains(FSC108Table.Rows[i]["EQUIPNAME"].ToString())).Select(dr => Convert.ToDouble(dr["DATAVALUE"])).ToArray();
                        FSC108Table.Rows[i]["DATAVALUE"] = DV_Result.Length > 0 ? DV_Result[0] : 0;
                        _PowerResult += DV_Result.Length > 0 ? DV_Result[0] : 0;
                    }
                    // The summed 108 power goes into the first component of Powers, and the second
                    // stays 0.
                    PowerResult += new Powers(_PowerResult, 0);

                    #endregion Step 2.3:查詢FSC000108下的所有開關且於該饋線名稱下的斷路器SE_FSC為何的資料進來加總此停電區段所需的下游負載總量
                }

                #endregion Step2:查詢UFID類別的負載量
                #endregion FSC000108

                #region Fsc000114

                #region Step1:查詢該FSC類別的表名(選擇FeederLine:114)

                PostgreSqlCommand SearchTableNameCMD114 = new PostgreSqlCommand("select TABLENAME from FSCLOOKUP where FSC=114");
                // Unlike the class-108 table name, this one is spliced into the feeder-line
                // queries below, so FSCLOOKUP must hold a row for class 114.
                string TableName114 = PSA.ExecuteQuery(SearchTableNameCMD114).Rows[0]["TABLENAME"].ToString();

                #endregion Step1:查詢該FSC類別的表名(選擇FeederLine:114)

                #region Step2:查詢UFID類別的負載量

                // Same section filter as for class 108; the fourth element of each entry is read
                // next, so 114 entries need at least four elements.
                List<int[]> TargetList_114 = _JTMP_DVS.Where(x => x[0] == 114 && (x[2] == 99 || x[2] == -1)).ToList();
                if (TargetList_114.Count > 0)
                {
                    //撈取出所有迴路(FEEDERLINE)饋線的造段線
                    List<string> FSC114_Region = new List<string>();
                    // Distinct feeder-line ids; each becomes its own union branch and later its
                    // own load calculation.
                    int[] FSC114FLArray = TargetList_114.Select(x => x[3]).Distinct().ToArray();
                    foreach (int FL in FSC114FLArray)
                    {
                        string[] FSC114_Region_UFID = TargetList_114.Where(x => x[3] == FL).Select(x => x[1].ToString()).ToArray();
                        FSC114_Region.Add("(select " + FL + " as FEEDERLINE,UFID,OWNERFSC,OWNERUFID from " + TableName114 + " where UFID in(" + string.Join(",", FSC114_Region_UFID) + "))");
                    }
                    // UNION of the branches also removes duplicate rows across feeder lines.
                    PostgreSqlCommand SearchFSC114CMD = new PostgreSqlCommand(string.Join("union", FSC114_Region));
                    DataTable FSC114Table = PSA.ExecuteQuery(SearchFSC114CMD);
                    //饋線會跨類別,依不同類別查詢
                    string[] _FSCArray = FSC114Table.Rows.Cast<DataRow>().Select(datarow => datarow["OWNERFSC"].ToString()).Distinct().ToArray();
                    // Owners can belong to different classes, so each distinct OWNERFSC is mapped
                    // to its own table name; with no owners the list becomes "in(null)".
                    PostgreSqlCommand SearchFSCLookupCMD = new PostgreSqlCommand("select FSC,TABLENAME from FSCLOOKUP where FSC in(" + string.Join(",", _FSCArray.DefaultIfEmpty("null")) + ")");
                    DataTable FSCLookupTable = PSA.ExecuteQuery(SearchFSCLookupCMD);
                    List<string> _FSC114_SWT = new List<string>();
                    foreach (DataRow dr in FSCLookupTable.Rows)
                    {
                        //條件爲相同類別
                        string[] _SWT_UFID = FSC114Table.Rows.Cast<DataRow>().Where(r => r["OWNERFSC"].ToString() == dr["FSC"].ToString()).Select(r => r["OWNERUFID"].ToString()).ToArray();
                        // One subquery per owner class pulls the UFID and TPCLID of the owning
                        // devices from that class's table.
                        _FSC114_SWT.Add("(select " + dr["FSC"].ToString() + " as FSC,UFID,TPCLID from " + dr["TABLENAME"].ToString() + " where UFID in(" + string.Join(",", _SWT_UFID) + "))");
                    }

                    //查詢該類別為斷路器且具有TPCLID者
                    string TPCLIDFilterFSC114SWT = "select tx.FSC,tx.UFID,tx.TPCLID from(" + string.Join("union", _FSC114_SWT.DefaultIfEmpty("(select 0 as FSC,0 as UFID,'' as TPCLID where false)")) + ")tx where tx.TPCLID in(select distinct TPCLID from CASTINFO_FTU)";
                    //併入ufid與該斷路器的tpclid
                    string FSC114FilterWithSWTSQL = "select t1.FEEDERLINE,t1.UFID,t1.OWNERFSC,t1.OWNERUFID,t2.TPCLID from(" + string.Join("union", FSC114_Region) + ")t1 inner join (" + TPCLIDFilterFSC114SWT + ")t2 on t1.OWNERFSC=t2.FSC and t1.OWNERUFID=t2.UFID";
                    PostgreSqlCommand FSC114FilterWithSWTCMD = new PostgreSqlCommand(FSC114FilterWithSWTSQL);
                    DataTable FSC114FilterWithSWTTable = PSA.ExecuteQuery(FSC114FilterWithSWTCMD);

                    // The owner query runs again on its own to produce the flat list of switch
                    // TPCLIDs for the reading lookup.
                    PostgreSqlCommand TPCLIDFilterFSC114SWTCMD = new PostgreSqlCommand(TPCLIDFilterFSC114SWT);
                    DataTable TPCLIDFilterFSC114SWTTable = PSA.ExecuteQuery(TPCLIDFilterFSC114SWTCMD);

                    //再查詢該些斷路器-->饋線組合體的資料(CONFIGAI)
                    string[] _SWT_TPCLID = TPCLIDFilterFSC114SWTTable.Rows.Cast<DataRow>().Select(dr1 => dr1["TPCLID"].ToString()).ToArray();
                    // One LIKE pattern per switch TPCLID; when the list is empty, the condition
                    // below becomes "1=1", leaving only the point-name filter.
                    string _FSC114_DATAVALUE_WHERE = string.Join("or", _SWT_TPCLID.Select((x, n) => "(CA.EQUIPNAME like @TPCLID" + n + ")"));
                    // RECORDVALUE is each unikey's historical maximum from ai_record and REALVALUE
                    // its REALAI value; the point list covers both left/right naming variants of
                    // voltages, the single-loop phase currents and the left/right loop currents.
                    PostgreSqlCommand FSC114DataValueCMD = new PostgreSqlCommand("select AR.DATAVALUE as RECORDVALUE,RA.DATAVALUE as REALVALUE,CA.UNIKEY,CA.POINTNAME,CA.EQUIPNAME from " +
                        "(select unikey,max(datavalue)as datavalue from public.ai_record group by unikey) AR " +
                        "inner join REALAI RA on RA.UNIKEY=AR.UNIKEY " +
                        "inner join CONFIGAI CA on CA.UNIKEY=AR.UNIKEY " +
                        "where " + (string.IsNullOrEmpty(_FSC114_DATAVALUE_WHERE) ? "1=1" : "(" + _FSC114_DATAVALUE_WHERE + ")") + " and " +
                        "CA.POINTNAME in('左路幹線電壓(Va1)','左路幹線電壓(Vb1)','左路幹線電壓(Vc1)','右路幹線電壓(Va2)','右路幹線電壓(Vb2)','右路幹線電壓(Vc2)'," +
                        "'左側幹線電壓(Va1)','左側幹線電壓(Vb1)','左側幹線電壓(Vc1)','右側幹線電壓(Va2)','右側幹線電壓(Vb2)','右側幹線電壓(Vc2)'," +
                        "'A相電流','B相電流','C相電流','左路幹線A相電流','左路幹線B相電流','左路幹線C相電流','右路幹線A相電流','右路幹線B相電流','右路幹線C相電流')");
                    for (int p = 0; p < _SWT_TPCLID.Length; p++)
                    {
                        FSC114DataValueCMD.AddParameter("@TPCLID" + p, "%" + _SWT_TPCLID[p] + "%");
                    }
                    DataTable FSC114DataValueTable = PSA.ExecuteQuery(FSC114DataValueCMD);

                    //處理每一FEEDERLINE,可能會有多個訊息區間斷裂的情況
                    foreach (int FL in FSC114FLArray)
                    {
                        List<double> WKs = new List<double>();
                        string[] _TPCLIDARRAY = FSC114FilterWithSWTTable.Rows.Cast<DataRow>().Where(datarow02 => datarow02["FEEDERLINE"].ToString() == FL.ToString()).Select(datarow02 => datarow02["TPCLID"].ToString()).Distinct().ToArray();
                        foreach (string TPCLID in _TPCLIDARRAY)
                        {
                            // DataTable.Select uses its own expression syntax, in which a single
                            // quote inside a string literal is escaped by doubling it, so a TPCLID
                            // containing an apostrophe still forms a valid filter.
                            DataRow[] QArray = FSC114DataValueTable.Select("EQUIPNAME like '%" + TPCLID.Replace("'", "''") + "%'");
                            // Set as soon as an unprefixed A/B/C phase current point is seen,
                            // which selects the single-loop formula for this switch.
                            bool bIsLength3 = false;
                            double temp_l_va1 = 0, temp_l_vb1 = 0, temp_l_vc1 = 0, temp_r_va1 = 0, temp_r_vb1 = 0, temp_r_vc1 = 0;
                            // The nullable doubles all start at 0, so their .Value reads below
                            // never meet null.
                            double? temp_a = 0, temp_b = 0, temp_c = 0,
                                temp_lf1 = 0, temp_lf2 = 0, temp_lf3 = 0,
                                temp_lr1 = 0, temp_lr2 = 0, temp_lr3 = 0,
                                temp_rf1 = 0, temp_rf2 = 0, temp_rf3 = 0,
                                temp_rr1 = 0, temp_rr2 = 0, temp_rr3 = 0;
                            //該TPCLDI:service point(負載點)的O/U狀況皆須納入考量
                            foreach (DataRow dr in QArray)
                            {
                                switch (dr["POINTNAME"].ToString())
                                {
                                    case "左路幹線電壓(Va1)":
                                    case "左側幹線電壓(Va1)":
                                        // A null RECORDVALUE converts to empty text and is taken
                                        // as 0 volts.
                                        temp_l_va1 = dr["RECORDVALUE"].ToString() == "" ? 0 : double.Parse(dr["RECORDVALUE"].ToString());
                                        break;

                                    case "左路幹線電壓(Vb1)":
                                    case "左側幹線電壓(Vb1)":
                                        temp_l_vb1 = dr["RECORDVALUE"].ToString() == "" ? 0 : double.Parse(dr["RECORDVALUE"].ToString());
                                        break;

                                    case "左路幹線電壓(Vc1)":
                                    case "左側幹線電壓(Vc1)":
                                        temp_l_vc1 = dr["RECORDVALUE"].ToString() == "" ? 0 : double.Parse(dr["RECORDVALUE"].ToString());
                                        break;

                                    case "右路幹線電壓(Va2)":
                                    case "右側幹線電壓(Va2)":
                                        temp_r_va1 = dr["RECORDVALUE"].ToString() == "" ? 0 : double.Parse(dr["RECORDVALUE"].ToString());
                                        break;

                                    case "右路幹線電壓(Vb2)":
                                    case "右側幹線電壓(Vb2)":
                                        temp_r_vb1 = dr["RECORDVALUE"].ToString() == "" ? 0 : double.Parse(dr["RECORDVALUE"].ToString());
                                        break;

                                    case "右路幹線電壓(Vc2)":
                                    case "右側幹線電壓(Vc2)":
                                        temp_r_vc1 = dr["RECORDVALUE"].ToString() == "" ? 0 : double.Parse(dr["RECORDVALUE"].ToString());
                                        break;

                                    case "A相電流":
                                        bIsLength3 = true;

                                        if (dr["RECORDVALUE"].ToString() != "")
                                        {
                                            temp_a = double.Parse(dr["RECORDVALUE"].ToString());
                                        }
                                        break;

                                    case "B相電流":
                                        bIsLength3 = true;

                                        if (dr["RECORDVALUE"].ToString() != "")
                                        {
                                            temp_b = double.Parse(dr["RECORDVALUE"].ToString());
                                        }
                                        break;

                                    case "C相電流":
                                        bIsLength3 = true;

                                        if (dr["RECORDVALUE"].ToString() != "")
                                        {
                                            temp_c = double.Parse(dr["RECORDVALUE"].ToString());
                                        }
                                        break;

                                    case "左路幹線A相電流":
                                        // REALVALUE is parsed without the empty check applied to
                                        // RECORDVALUE; for these points a null REALVALUE makes
                                        // double.Parse throw and the whole request ends in the
                                        // catch.
                                        temp_lr1 = double.Parse(dr["REALVALUE"].ToString());
                                        if (dr["RECORDVALUE"].ToString() != "")
                                        {
                                            temp_lf1 = double.Parse(dr["RECORDVALUE"].ToString());
                                        }
                                        break;

                                    case "左路幹線B相電流":
                                        temp_lr2 = double.Parse(dr["REALVALUE"].ToString());
                                        if (dr["RECORDVALUE"].ToString() != "")
                                        {
                                            temp_lf2 = double.Parse(dr["RECORDVALUE"].ToString());
                                        }
                                        break;

                                    case "左路幹線C相電流":
                                        temp_lr3 = double.Parse(dr["REALVALUE"].ToString());
                                        if (dr["RECORDVALUE"].ToString() != "")
                                        {
                                            temp_lf3 = double.Parse(dr["RECORDVALUE"].ToString());
                                        }
                                        break;

                                    case "右路幹線A相電流":
                                        temp_rr1 = double.Parse(dr["REALVALUE"].ToString());
                                        if (dr["RECORDVALUE"].ToString() != "")
                                        {
                                            temp_rf1 = double.Parse(dr["RECORDVALUE"].ToString());
                                        }
                                        break;

                                    case "右路幹線B相電流":
                                        temp_rr2 = double.Parse(dr["REALVALUE"].ToString());
                                        if (dr["RECORDVALUE"].ToString() != "")
                                        {
                                            temp_rf2 = double.Parse(dr["RECORDVALUE"].ToString());
                                        }
                                        break;

                                    case "右路幹線C相電流":
                                        temp_rr3 = double.Parse(dr["REALVALUE"].ToString());
                                        if (dr["RECORDVALUE"].ToString() != "")
                                        {
                                            temp_rf3 = double.Parse(dr["RECORDVALUE"].ToString());
                                        }
                                        break;
                                }
                            }
                            // Single-loop switches use the left voltages with the A/B/C currents:
                            // (Va×Ia + Vb×Ib + Vc×Ic) / √3.
                            if (bIsLength3)
                            {
                                double Wk = (temp_l_va1 * temp_a.Value + temp_l_vb1 * temp_b.Value + temp_l_vc1 * temp_c.Value) / _sqrt;
                                WKs.Add(Wk);
                            }
                            else
                            {
                                // If any right-loop real-time current is positive, the left
                                // voltages and left recorded currents give the load; otherwise, if
                                // any left-loop real-time current is positive, the right voltages
                                // and right recorded currents are used.
                                if (temp_rr1.Value > 0 || temp_rr2.Value > 0 || temp_rr3.Value > 0)
                                {
                                    double Wk = (temp_l_va1 * temp_lf1.Value + temp_l_vb1 * temp_lf2.Value + temp_l_vc1 * temp_lf3.Value) / _sqrt;
                                    WKs.Add(Wk);
                                }
                                else if (temp_lr1.Value > 0 || temp_lr2.Value > 0 || temp_lr3.Value > 0)
                                {
                                    double Wk = (temp_r_va1 * temp_rf1.Value + temp_r_vb1 * temp_rf2.Value + temp_r_vc1 * temp_rf3.Value) / _sqrt;
                                    WKs.Add(Wk);
                                }
                                else
                                {
                                    //兩迴路皆爲0的時候,挑最大值
                                    if (Math.Max(Math.Max(temp_lf1.Value, temp_lf2.Value), temp_lf3.Value) > Math.Max(Math.Max(temp_rf1.Value, temp_rf2.Value), temp_rf3.Value))
                                    {
                                        double Wk = (temp_l_va1 * temp_lf1.Value + temp_l_vb1 * temp_lf2.Value + temp_l_vc1 * temp_lf3.Value) / _sqrt;
                                        WKs.Add(Wk);
                                    }
                                    else
                                    {
                                        double Wk = (temp_r_va1 * temp_rf1.Value + temp_r_vb1 * temp_rf2.Value + temp_r_vc1 * temp_rf3.Value) / _sqrt;
                                        WKs.Add(Wk);
                                    }
                                }
                            }
                        }
                        // Zero loads are dropped before the reduction, so a switch without
                        // readings does not affect the result.
                        WKs = WKs.Where(x => x != 0).ToList();
                        double MaxWks = 0;
                        // The maximum starts at 0, so if every load is negative MaxWks stays 0.
                        foreach (double d in WKs) { MaxWks = Math.Max(MaxWks, d); }
                        // Only values strictly below the maximum count as the rest; a second copy
                        // of the maximum is excluded.
                        double[] MinWks = WKs.Where(d => d < MaxWks).ToArray();
                        // The first component is the largest load and the second is |largest − sum
                        // of the rest|. For loads 500, 200 and 100 that is Powers(500, 200); for
                        // 300 and 300 it is Powers(300, 300); with no loads it is Powers(0, 0).
                        Powers Wks = new Powers(MaxWks, Math.Abs(MaxWks - (MinWks.Length > 0 ? MinWks.Sum(d => d) : 0)));
                        PowerResult += Wks;
                    }
                }
                #endregion Step2:查詢UFID類別的負載量
                #endregion Fsc000114

                #endregion RVcbreak

                // The combined result for classes 108 and 114 is logged before it is returned as
                // JSON text.
                NormalTextLog.Normal("停電區間負載量計算結束,取得值：" + JsonConvert.SerializeObject(PowerResult), "GetPowerRate");
                return Json(new FlagValue()
                {
                    ProcessFlag = true,
                    ProcessMessage = JsonConvert.SerializeObject(PowerResult)
                });
            }
            catch (Exception ex)
            {
                NormalTextLog.ErrorOccur(ref ex);
                return Json(new FlagValue()
                {
                    ProcessMessage = ex.Message + "[StackTrace]" + ex.StackTrace,
                    ProcessFlag = false
                });
            }
            finally { if (PSA != null)PSA.Dispose(); }
        }

        /// <summary>
        /// Expands every [TID, OID] row through the single-pair overload on one shared connection
        /// and returns the per-device JSON strings in input order. The connection is created before
        /// the try, so a failure to open it propagates to the caller without reaching the finally.
        /// </summary>
        private string[] GetEquipmentInfo(int[,] TIDOIDArray)
        {
            PostgreSqlAccess PSA = new PostgreSqlAccess(ConfigurationManager.AppSettings["PGSQLConnection"]);
            List<string> Result = new List<string>();
            try
            {
                for (int i = 0; i < TIDOIDArray.GetLength(0); i++)
                {
                    Result.Add(GetEquipmentInfo(TIDOIDArray[i, 0], TIDOIDArray[i, 1], ref PSA));
                }
            }
            finally { PSA.Dispose(); }
            return Result.ToArray();
        }

        /// <summary>
        /// Checks a permission for the session user on the caller's connection: no USERLIST row
        /// gives the invalid-account text, USER_STATUS "0" gives the disabled text, and otherwise
        /// "OK" is returned only when GROUPRIGHT has a row for the user's group and PermitID. A
        /// null GROUP_ID makes int.Parse throw to the caller.
        /// </summary>
        private string RightCheck_Single(int PermitID, ref PostgreSqlAccess PSA)
        {
            PostgreSqlCommand CMD = new PostgreSqlCommand("select USER_STATUS,GROUP_ID from USERLIST where USER_ID=@USERID");
            CMD.AddParameter("@USERID", Session["CURRENTUSERID"] as string);
            DataTable UserTable = PSA.ExecuteQuery(CMD);
            if (UserTable.Rows.Count == 0)
            {
                return "帳號無效";
            }
            else if (UserTable.Rows[0]["USER_STATUS"].ToString() == "0")
            {
                return "帳號已停用";
            }
            else
            {
                int GroupID = int.Parse(UserTable.Rows[0]["GROUP_ID"].ToString());
                CMD = new PostgreSqlCommand("select PERMITSNO from GROUPRIGHT where GROUP_ID=@GROUPID and PERMIT_ID=@PERMITID");
                CMD.AddParameter("@GROUPID", GroupID);
                CMD.AddParameter("@PERMITID", PermitID);
                if (PSA.ExecuteQuery(CMD).Rows.Count > 0)
                {
                    return "OK";
                }
                else
                {
                    return "沒有權限";
                }
            }
        }

        /// <summary>
        /// Fetches one device's info through EquipmentInfo.GetEquipmentInfo and returns it as JSON
        /// text; FeederID defaults to null when the caller has no feeder context.
        /// </summary>
        private string GetEquipmentInfo(int TID, int OID, ref PostgreSqlAccess PSA, string FeederID = null)
        {
            EquipmentInfo EI = EquipmentInfo.GetEquipmentInfo(TID, OID,FeederID, ref PSA);

            return JsonConvert.SerializeObject(EI);
        }

        /// <summary>
        /// Upgrades a WebSocket request to the handler held by MvcApplication.UDPWS and answers
        /// 101, or 400 when that object is absent; an ordinary GET renders the WS view instead.
        /// </summary>
        [HttpGet]
        public ActionResult WS()
        {

            if (HttpContext.IsWebSocketRequest)
            {
                if (MvcApplication.UDPWS != null)
                {
                    HttpContext.AcceptWebSocketRequest(MvcApplication.UDPWS.UDPWebSocketHandler);

                    return new HttpStatusCodeResult(HttpStatusCode.SwitchingProtocols);
                }
                else
                {
                    return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
                }
            }
            else
                return View();
        }

        /// <summary>
        /// Accepts a WebSocket only while MvcApplication.UDPWS exists, but hands the socket to
        /// MvcApplication.NH.Handler. A non-WebSocket request returns null, which MVC turns into an
        /// empty response.
        /// </summary>
        public ActionResult DBWS()
        {


            if (HttpContext.IsWebSocketRequest)
            {
                if (MvcApplication.UDPWS != null)
                {
                    HttpContext.AcceptWebSocketRequest(MvcApplication.NH.Handler);

                    return new HttpStatusCodeResult(HttpStatusCode.SwitchingProtocols);
                }
                else
                {
                    return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
                }
            }
            else
                return null;
        }

        /// <summary>
        /// One kept change row in GetPowerRateV2: the feeder, the device name derived from
        /// equipname, its three-character loop id (empty for CB rows) and the remark.
        /// </summary>
        private class data
        {
            public string feedername{get;set;}
            public string equipname{get;set;}
            public string loopid{get;set;}
            public string remark{get;set;}
        }
        /// <summary>
        /// The single element of the GetPowerRateV2 response: a status message, the per-feeder
        /// rates and their rounded total.
        /// </summary>
        private class obj
        {
            public string message{get;set;}
            public List<feederpowerratearray> feederpowerratearray{get;set;}
            public double totalpowerrate{get;set;}
        }
        /// <summary>
        /// One feeder's name and its load rate, rounded to two decimals.
        /// </summary>
        private class feederpowerratearray
        {
            public string feedername{get;set;}
            public double feederpowerrate{get;set;}
        }
        private class DVSData
        {
            public int fsc { get; set; }
            public int ufid { get; set; }
            public int dir{ get; set; }
        }
    }
}
