/*
 * Serves the feeder monitoring pages and their JSON endpoints for state-estimation results, live
 * telemetry filter entries, alert settings, device configuration lookups, active alerts and
 * message history, plus two Excel exports. Each data action creates its own SADMSDbContext, reads
 * the whole table into a list, and then narrows that list in memory with one Where per search
 * field that was supplied. Update and delete actions look a row up by id, change or remove it, and
 * call SaveChanges. The export actions repeat the filters of the matching query action and write
 * the rows into a ClosedXML workbook, which is returned as a file download.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DALBERA.Models;
using DALBERA.ViewModels;
using MySql.Data.MySqlClient;
using Npgsql;
using System.Data;
using DALBERA.Helpers;
using System.IO;
using ClosedXML.Excel;

namespace DALBERA.Controllers
{
    /// <summary>
    /// Holds no state between actions apart from the two fields below; every action opens its own
    /// database context.
    /// </summary>
    public class FeederController : Controller
    {
        /// <summary>
        /// Used only by the export actions, to answer with an error payload instead of a file when
        /// the filters leave no rows.
        /// </summary>
        JsonRtnManager jsonRtnManager = new JsonRtnManager();
        /// <summary>
        /// Set when the controller instance is created. Formatting and re-parsing it drops the
        /// fractional seconds; it only feeds the timestamp in export file names.
        /// </summary>
        private readonly DateTime datetime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

        // GET: Feeder
        public ActionResult Index()
        {
            SADMSDbContext db = new SADMSDbContext();
            // Passes the whole filter lookup table, ordered by filter_logicid, to the view as its
            // model.
            var view = (from x in db.FILTERLOOKUP orderby x.filter_logicid select x).ToList();

            return View(view);
        }


        [Helpers.UserAuthorize]
        [Route("[controller]")]
        public ActionResult FeederManage()
        {
            return View();
        }

        public ActionResult ESTManage()
        {
            return View();
        }

        // 狀態估測 
        [HttpGet]
        public JsonResult GetEstData(SearchEst r)
        {
            SADMSDbContext db = new SADMSDbContext();
            // AsEnumerable pulls every Seresults row into memory, so the rounding and string
            // building below run in C#. The switch class and all six readings depend only on
            // error_va being null. When it is not null, each reading gets its own error percentage
            // appended; for example se_va 1.23456 with errorp_va 2 becomes "1.235(2%)".
            var seresult = (from x in db.Seresults.AsEnumerable()
                            select new SearchEstModels
                            {
                                Id = x.SEid,
                                Feederid = x.feederid,
                                Coor = x.coordinate,
                                Loopid = x.loopid,
                                spsType = x.error_va == null ? "一般" : "自動化",
                                VR = x.error_va == null ? Math.Round(x.se_va, 3, MidpointRounding.AwayFromZero).ToString() : Math.Round(x.se_va, 3, MidpointRounding.AwayFromZero).ToString() + "(" + x.errorp_va.ToString() + "%)",
                                VS = x.error_va == null ? Math.Round(x.se_vb, 3, MidpointRounding.AwayFromZero).ToString() : Math.Round(x.se_vb, 3, MidpointRounding.AwayFromZero).ToString() + "(" + x.errorp_vb.ToString() + "%)",
                                VT = x.error_va == null ? Math.Round(x.se_vc, 3, MidpointRounding.AwayFromZero).ToString() : Math.Round(x.se_vc, 3, MidpointRounding.AwayFromZero).ToString() + "(" + x.errorp_vc.ToString() + "%)",
                                IR = x.error_va == null ? Math.Round(x.se_ia, 3, MidpointRounding.AwayFromZero).ToString() : Math.Round(x.se_ia, 3, MidpointRounding.AwayFromZero).ToString() + "(" + x.errorp_ia.ToString() + "%)",
                                IS = x.error_va == null ? Math.Round(x.se_ib, 3, MidpointRounding.AwayFromZero).ToString() : Math.Round(x.se_ib, 3, MidpointRounding.AwayFromZero).ToString() + "(" + x.errorp_ib.ToString() + "%)",
                                IT = x.error_va == null ? Math.Round(x.se_ic, 3, MidpointRounding.AwayFromZero).ToString() : Math.Round(x.se_ic, 3, MidpointRounding.AwayFromZero).ToString() + "(" + x.errorp_ic.ToString() + "%)",
                                estTime = x.result_time
                            }).OrderBy(x => x.Id).ToList();

            // Exact equality on the feeder id, not a substring match.
            if (!string.IsNullOrEmpty(r.FeedName))
            {
                seresult = seresult.Where(x => x.Feederid == r.FeedName).ToList();
            }

            if (!string.IsNullOrEmpty(r.Coor))
            {
                seresult = seresult.Where(x => x.Coor == r.Coor).ToList();
            }

            // spsType is always one of these two labels, so type "1" keeps every row.
            if (r.Type == "1") {
                //一般開關
                seresult = seresult.Where(x => x.spsType == "一般" || x.spsType == "自動化").ToList();
            }

            // Type "2" keeps only the rows whose error_va was null.
            if (r.Type == "2")
            {
                //遙控開關
                 seresult = seresult.Where(x => x.spsType == "一般").ToList();
            }

            if (r.Type == "3")
            {
                //自動化開關
                seresult = seresult.Where(x => x.spsType == "自動化").ToList();
            }

            // When both bounds are given, this inclusive range runs first and the single-bound
            // filters below apply the same limits again. Each Convert.ToDateTime is evaluated per
            // row, and a string it cannot parse throws out of the action.
            if (!string.IsNullOrEmpty(r.StartTime) && !string.IsNullOrEmpty(r.EndTime))
            {
                seresult = seresult.Where(x => x.estTime >= Convert.ToDateTime(r.StartTime) && x.estTime <= Convert.ToDateTime(r.EndTime)).ToList();
            }

            if (!string.IsNullOrEmpty(r.StartTime))
            {
                seresult = seresult.Where(x => x.estTime >= Convert.ToDateTime(r.StartTime)).ToList();
            }

            if (!string.IsNullOrEmpty(r.EndTime))
            {
                seresult = seresult.Where(x => x.estTime <= Convert.ToDateTime(r.EndTime)).ToList();
            }

            // With no bounds at all, the result is limited to the last seven days before now;
            // DateTime.Now is read again for each row.
            if (string.IsNullOrEmpty(r.StartTime) && string.IsNullOrEmpty(r.EndTime))
            {
                seresult = seresult.Where(x => x.estTime <= DateTime.Now && x.estTime >= DateTime.Now.AddDays(-7)).ToList();
            }

            // LargeJsonResult is used here instead of Json, so the list is written with Newtonsoft
            // serialization and GET is allowed.
            return new LargeJsonResult { Data = seresult };
        }

        //即時監控遙測信號點
        [HttpGet]
        public JsonResult GetFilterData(SearchFilter f)
        {
            SADMSDbContext db = new SADMSDbContext();

            // The query is composed against the database and uses a left join of FILTERLIST to
            // FILTERLOOKUP on the logic id, so filter entries with no matching lookup row are
            // still returned.
            var query =(from s in db.FILTERLIST
                        join usp in db.FILTERLOOKUP on s.filter_logic equals usp.filter_logicid into fg
                    from p in fg.DefaultIfEmpty()
                    select new FILTERALLLISTModels
                    {
                       ID=s.filter_id,
                       TIME=s.filter_time,
                       KEY=s.filter_key,
                       SNAME=s.filter_sname,
                       ENAME=s.filter_ename,
                       PNAME =s.filter_pname,
                       REMARK=s.filter_remark,
                       LEVEL=s.filter_level,
                       LOGIC=s.filter_logic,
                       STATUS =s.filter_status,
                       LOGICDES = p.filter_remark,
                       Coor=s.filter_coor,
                    }).OrderBy(x => x.ID).ToList();
            // Only entries whose status is true are shown; UpdateFilterData sets the status to
            // false, which removes an entry from this list.
            var view = query.Where(x => x.STATUS == true).ToList();

            // -999 is handled the same as a missing value: no filtering on logic.
            if (f.Logic != null && f.Logic !=-999)
            {
                view = view.Where(x => x.LOGIC == f.Logic.Value).ToList();
            }

            // Substring match on the key as a string, so DeviceNo "12" matches keys 120 and 312.
            // An empty string matches every row.
            if (f.DeviceNo != null)
            {
                view = view.Where(x => Convert.ToString(x.KEY).Contains(f.DeviceNo)).ToList();
            }

            if (f.DeviceName != null && f.DeviceName !="")
            {
                view = view.Where(x => x.ENAME.Contains(f.DeviceName)).ToList();
            }

            // Any Level containing "-999" turns the filter off. Otherwise the level column must
            // contain the requested text.
            if (!string.IsNullOrEmpty(f.Level) && !f.Level.Contains("-999"))
            {
                view = view.Where(x => x.LEVEL.Contains(f.Level)).ToList();
            }

            // Both time bounds are exclusive here, unlike the inclusive bounds in GetEstData.
            if (!string.IsNullOrEmpty(f.StartTime))
            {
                view = view.Where(x => x.TIME > Convert.ToDateTime(f.StartTime)).ToList();
            }

            if (!string.IsNullOrEmpty(f.EndTime))
            {
                view = view.Where(x => x.TIME < Convert.ToDateTime(f.EndTime)).ToList();
            }

            return Json(view, JsonRequestBehavior.AllowGet);
        }

        //即時監控遙測信號點_解鎖
        [HttpPut]
        [Route("UpdateFilterData/{id}")]
        public JsonResult UpdateFilterData(int id)
        {
            try
            {
                // The caller's feeder permission list must include FeederIndexEdit; without it the
                // row is left unchanged and flag is false.
                List<int> powerList = UserAuthorityTool.GetFeederAuth();
                if (powerList.Contains((int)FeederAuthority.FeederIndexEdit))
                {
                    SADMSDbContext db = new SADMSDbContext();
                    // Only a row that is still active matches. If the id does not exist or the row
                    // was already cleared, update is null, so the next line throws and the catch
                    // below reports it.
                    var update = db.FILTERLIST.Where(s => s.filter_status == true && s.filter_id == id).FirstOrDefault();
                    update.filter_status = false;
                    db.SaveChanges();
                    return Json(new { flag = true }, JsonRequestBehavior.AllowGet);
                }

                return Json(new { flag = false, message = "not power" }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Failures still return HTTP 200, with flag false and the exception message,
                // unlike the other write actions, which set status 500.
                return Json(new { flag = false, message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        //遙測信號點設定
        //查詢資料
        [HttpGet]
        public JsonResult GetASetData(SearchFilter f)
        {
            SADMSDbContext db = new SADMSDbContext();
            // Loads every alert setting ordered by id; the text filters below are all substring
            // matches.
            var view = (from x in db.ALERTSET orderby x.aset_id select x).ToList();
            if (!string.IsNullOrEmpty(f.FeedName))
            {
                view = view.Where(x => x.feedname.Contains(f.FeedName)).ToList();
            }

            if (!string.IsNullOrEmpty(f.Coor))
            {
                view = view.Where(x => x.device_coor.Contains(f.Coor)).ToList();
            }

            if (!string.IsNullOrEmpty(f.Level) && !f.Level.Contains("-999"))
            {
                view = view.Where(x => x.aset_level.Contains(f.Level)).ToList();
            }

            if (!string.IsNullOrEmpty(f.Estab))
            {
                view = view.Where(x => x.aset_estab.Contains(f.Estab)).ToList();
            }

            if (!string.IsNullOrEmpty(f.StartTime))
            {
                view = view.Where(x => x.aset_date > Convert.ToDateTime(f.StartTime)).ToList();
            }

            if (!string.IsNullOrEmpty(f.EndTime))
            {
                view = view.Where(x => x.aset_date < Convert.ToDateTime(f.EndTime)).ToList();
            }

            // ASetID narrows the result to at most one record.
            if (f.ASetID != null)
            {
                view = view.Where(x=>x.aset_id == f.ASetID.Value).ToList();
            }

            return Json(view, JsonRequestBehavior.AllowGet);
        }

        //刪除資料
        [HttpDelete]
        [Route("DeleteASetData/{id}")]
        public JsonResult DeleteASetData(int id)
        {
            try
            {
                SADMSDbContext db = new SADMSDbContext();
                // An unknown id gives null, and Remove then throws; the catch returns status 500
                // with the full exception text.
                var data = db.ALERTSET.Where(x => x.aset_id == id).FirstOrDefault();
                //Delete
                db.ALERTSET.Remove(data);
                db.SaveChanges();
                // Returns the entity that was just removed, so the client can see what was
                // deleted.
                return Json(data, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                Response.StatusCode = 500;
                return Json(ex.ToString(), JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary> /// 新增疑似遙測信號點 /// </summary>
        [HttpPost]
        public JsonResult InsertASetData(InsertAlertSet f)
        {
            SADMSDbContext db = new SADMSDbContext();
            // Every field comes from the request except aset_date, which is always the server's
            // current time.
            ALERTSET insert = new ALERTSET()
            {
                feedname = f.FeedName,
                device_coor = f.DeviceCoor,
                device_type = f.DeviceType,
                device_key = f.DeviceKey,
                device_pname = f.DevicePointName,
                aset_con = f.Con,
                aset_para = f.Para,
                aset_level = f.Level,
                aset_obj = f.Obj,
                aset_estab = f.Estab,
                aset_date = DateTime.Now,
                aset_status = f.Status
            };
            db.ALERTSET.Add(insert);
            db.SaveChanges();
            // Returns the entity as it stands after SaveChanges.
            return Json(insert, JsonRequestBehavior.AllowGet);
        }

        //遙測信號點設定_修改
        [HttpPut]
        [Route("UpdateAlertSetData/{id}")]
        public JsonResult UpdateAlertSetData(int id, InsertAlertSet f)
        {
            try
            {
                SADMSDbContext db = new SADMSDbContext();
                // An unknown id gives null, and the first assignment throws into the 500 handler.
                var update = db.ALERTSET.Where(s => s.aset_id == id).FirstOrDefault();
                // All fields are overwritten, so a field left out of the request becomes null or
                // its default in the stored row.
                update.feedname = f.FeedName;
                update.device_coor = f.DeviceCoor;
                update.device_type = f.DeviceType;
                update.device_key = f.DeviceKey;
                update.device_pname = f.DevicePointName;
                update.aset_con = f.Con;
                update.aset_para = f.Para;
                update.aset_level = f.Level;
                update.aset_obj = f.Obj;
                update.aset_estab = f.Estab;
                // The setting date is reset to the server time on every edit.
                update.aset_date = DateTime.Now;
                update.aset_status = f.Status;
                db.SaveChanges();
                return Json(update, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                Response.StatusCode = 500;
                return Json(ex.ToString(), JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary> /// 取得數位設備設定_統籌編號/// </summary>
        [HttpGet]
        public JsonResult GetCastinfoFtu(SearchFilter f)
        {
            SADMSDbContext db = new SADMSDbContext();

            // Only "Di" selects the digital branch; any other DAType, including null, takes the
            // analog branch.
            if (f.DAType == "Di")
            {
                // Every Castinfo_ftu row is loaded before the coordinate filter is applied in
                // memory.
                var view = (from c in db.Castinfo_ftu
                            select new DAILISTModels
                            {
                                Coordinate = c.coordinate,
                                FeedName = c.feedname,
                                FtuType = c.ftutype,
                                BeginDi = c.begindi,
                                NextDi = c.ftutype == "S3" ? c.begindi + 23 : c.ftutype == "S4" ? c.begindi + 23 : c.ftutype == "S6" ? c.begindi + 47 : c.ftutype == "S23" ? c.begindi + 31 : c.begindi + 55
                            }).ToList();
                view = view.Where(x => x.Coordinate == f.Coor).ToList();

                return Json(view, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var view = (from c in db.Castinfo_ftu
                            select new DAILISTModels
                            {
                                Coordinate = c.coordinate,
                                FeedName = c.feedname,
                                FtuType = c.ftutype,
                                BeginAi = c.beginai,
                                NextAi = c.ftutype == "S3" ? c.beginai + 14 : c.ftutype == "S4" ? c.beginai + 14 : c.ftutype == "S6" ? c.beginai + 29 : c.ftutype == "S23" ? c.beginai + 23 : c.beginai + 47
                            }).ToList();
                view = view.Where(x => x.Coordinate == f.Coor).ToList();

                return Json(view, JsonRequestBehavior.AllowGet);
            }
            
        }

        //遙測信號點設定_挑選設備_查詢 
        [HttpGet]
        public JsonResult GetConfigData(SearchFilter f)
        {
            SADMSDbContext db = new SADMSDbContext();

            // The "Di" branch reads Configdi with its on and off status labels; every other DAType
            // reads Configai with its unit instead.
            if (f.DAType == "Di")
            {
                var view = (from c in db.Configdi
                            select new DAIConfigModels
                            {
                                Unikey = c.unikey,
                                SiteName = c.sitename,
                                EquipName = c.equipname,
                                PointName = c.pointname,
                                StatusOn = c.statuson,
                                StatusOff = c.statusoff
                            }).ToList();
                // Exact match on Unikey after the whole config table has been loaded.
                view = view.Where(x => x.Unikey == f.Unikey).ToList();

                return Json(view, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var view = (from c in db.Configai
                            select new DAIConfigModels
                            {
                                Unikey = c.unikey,
                                SiteName = c.sitename,
                                EquipName = c.equipname,
                                PointName = c.pointname,
                                PointUnit = c.pointunit
                            }).ToList();
                view = view.Where(x => x.Unikey == f.Unikey).ToList();
                return Json(view, JsonRequestBehavior.AllowGet);
            }
        }

        //告警訊息
        //查詢
        [HttpGet]
        public JsonResult GetAlertData(SearchFilter f)
        {
            SADMSDbContext db = new SADMSDbContext();
            var view = (from x in db.ALERTLIST orderby x.alert_id select x).ToList();
            // Only alerts whose status is true are listed; UpdateAlertListData clears that flag.
            view = view.Where(x => x.alert_status == true).ToList();

            // -999 means no filter on alert_res.
            if (f.Res != null && f.Res != -999)
            {
                view = view.Where(x => x.alert_res == f.Res.Value).ToList();
            }

            if (!string.IsNullOrEmpty(f.DeviceNo))
            {
                // Substring match on the alert key's text form.
                view = view.Where(x => Convert.ToString(x.alert_key).Contains(f.DeviceNo)).ToList();
            }

            if (!string.IsNullOrEmpty(f.DeviceName))
            {
                // The DeviceName search field is matched against alert_sname.
                view = view.Where(x => x.alert_sname.Contains(f.DeviceName)).ToList();
            }

            if (!string.IsNullOrEmpty(f.Level) && !f.Level.Contains("-999"))
            {
                view = view.Where(x => x.alert_level.Contains(f.Level)).ToList();
            }

            if (!string.IsNullOrEmpty(f.StartTime))
            {
                view = view.Where(x => x.alert_time > Convert.ToDateTime(f.StartTime)).ToList();
            }

            if (!string.IsNullOrEmpty(f.EndTime))
            {
                view = view.Where(x => x.alert_time < Convert.ToDateTime(f.EndTime)).ToList();
            }

            return Json(view, JsonRequestBehavior.AllowGet);
        }

        //解鎖
        [HttpPut]
        [Route("UpdateAlertListData/{id}")]
        public JsonResult UpdateAlertListData(int id)
        {
            try
            {
                SADMSDbContext db = new SADMSDbContext();
                // An unknown id gives null, and the assignment below throws into the 500 handler.
                var update = db.ALERTLIST.Where(s => s.alert_id == id).FirstOrDefault();
                update.alert_status = false;
                db.SaveChanges();
                return Json(update, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                Response.StatusCode = 500;
                return Json(ex.ToString(), JsonRequestBehavior.AllowGet);
            }
        }

        //歷史告警篩選
        [HttpGet]
        public JsonResult GetMSGLogData(SearchFilter f)
        {
            SADMSDbContext db = new SADMSDbContext();
            // The message log is read in full, ordered by idx. Both time bounds below are
            // exclusive.
            var view = (from x in db.MSGLOG orderby x.idx select x).ToList();

            if (!string.IsNullOrEmpty(f.EquipName))
            {
                view = view.Where(x => x.equipname.Contains(f.EquipName)).ToList();
            }

            if (!string.IsNullOrEmpty(f.StartTime))
            {
                view = view.Where(x => x.rectime > Convert.ToDateTime(f.StartTime)).ToList();
            }

            if (!string.IsNullOrEmpty(f.EndTime))
            {
                view = view.Where(x => x.rectime < Convert.ToDateTime(f.EndTime)).ToList();
            }

            return Json(view, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// A JsonResult that writes its Data with Newtonsoft.Json instead of the base serializer,
        /// and that allows GET by default.
        /// </summary>
        public class LargeJsonResult : JsonResult
        {
            /// <summary>
            /// Error text thrown when GET is denied.
            /// </summary>
            private const string JsonRequest_GetNotAllowed = "This request has been blocked because sensitive information could be disclosed to third party web sites when this is used in a GET request. To allow GET requests, set JsonRequestBehavior to AllowGet.";
            /// <summary>
            /// Sets AllowGet, so actions can return this type from GET requests without passing a
            /// behavior.
            /// </summary>
            public LargeJsonResult()
            {
                MaxJsonLength = 2048000;
                RecursionLimit = 2000;
                JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            }
            public int MaxJsonLength { get; set; }
            public int RecursionLimit { get; set; }

            /// <summary>
            /// Follows the base JsonResult steps: check the context, enforce the GET rule, set
            /// content type and encoding, then write the body.
            /// </summary>
            public override void ExecuteResult(ControllerContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                // Only applies when a caller has set DenyGet on the instance after construction.
                if (JsonRequestBehavior == JsonRequestBehavior.DenyGet && string.Equals(context.HttpContext.Request.HttpMethod, "GET", StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException(JsonRequest_GetNotAllowed);
                }

                var response = context.HttpContext.Response;

                // Falls back to application/json when no content type was set.
                if (!string.IsNullOrEmpty(ContentType))
                {
                    response.ContentType = ContentType;
                }
                else
                {
                    response.ContentType = "application/json";
                }
                if (ContentEncoding != null)
                {
                    response.ContentEncoding = ContentEncoding;
                }
                // With null Data nothing is written, and the response body is empty.
                if (Data != null)
                {
                    response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(Data));
                }
            }
        }

        // 狀態估測訊息管理 匯出
        public ActionResult ESTExport(SearchEst r)
        {
            SADMSDbContext db = new SADMSDbContext();
            
            // Same projection and filters as GetEstData, so any change to the query there has to
            // be repeated here to keep the export matching the screen.
            var file = (from x in db.Seresults.AsEnumerable()
                            select new SearchEstModels
                            {
                                Id = x.SEid,
                                Feederid = x.feederid,
                                Coor = x.coordinate,
                                Loopid = x.loopid,
                                spsType = x.error_va == null ? "一般" : "自動化",
                                VR = x.error_va == null ? Math.Round(x.se_va, 3, MidpointRounding.AwayFromZero).ToString() : Math.Round(x.se_va, 3, MidpointRounding.AwayFromZero).ToString() + "(" + x.errorp_va.ToString() + "%)",
                                VS = x.error_va == null ? Math.Round(x.se_vb, 3, MidpointRounding.AwayFromZero).ToString() : Math.Round(x.se_vb, 3, MidpointRounding.AwayFromZero).ToString() + "(" + x.errorp_vb.ToString() + "%)",
                                VT = x.error_va == null ? Math.Round(x.se_vc, 3, MidpointRounding.AwayFromZero).ToString() : Math.Round(x.se_vc, 3, MidpointRounding.AwayFromZero).ToString() + "(" + x.errorp_vc.ToString() + "%)",
                                IR = x.error_va == null ? Math.Round(x.se_ia, 3, MidpointRounding.AwayFromZero).ToString() : Math.Round(x.se_ia, 3, MidpointRounding.AwayFromZero).ToString() + "(" + x.errorp_ia.ToString() + "%)",
                                IS = x.error_va == null ? Math.Round(x.se_ib, 3, MidpointRounding.AwayFromZero).ToString() : Math.Round(x.se_ib, 3, MidpointRounding.AwayFromZero).ToString() + "(" + x.errorp_ib.ToString() + "%)",
                                IT = x.error_va == null ? Math.Round(x.se_ic, 3, MidpointRounding.AwayFromZero).ToString() : Math.Round(x.se_ic, 3, MidpointRounding.AwayFromZero).ToString() + "(" + x.errorp_ic.ToString() + "%)",
                                estTime = x.result_time
                            }).OrderBy(x => x.Id).ToList();

            if (!string.IsNullOrEmpty(r.FeedName))
            {
                file = file.Where(x => x.Feederid == r.FeedName).ToList();
            }

            if (!string.IsNullOrEmpty(r.Coor))
            {
                file = file.Where(x => x.Coor == r.Coor).ToList();
            }

            if (r.Type == "1")
            {
                //一般開關
                file = file.Where(x => x.spsType == "一般" || x.spsType == "自動化").ToList();
            }

            if (r.Type == "2")
            {
                //遙控開關
                file = file.Where(x => x.spsType == "一般").ToList();
            }

            if (r.Type == "3")
            {
                //自動化開關
                file = file.Where(x => x.spsType == "自動化").ToList();
            }

            // When both bounds are given, this range and the two single-bound filters apply the
            // same inclusive limits.
            if (!string.IsNullOrEmpty(r.StartTime) && !string.IsNullOrEmpty(r.EndTime))
            {
                file = file.Where(x => x.estTime >= Convert.ToDateTime(r.StartTime) && x.estTime <= Convert.ToDateTime(r.EndTime)).ToList();
            }

            if (!string.IsNullOrEmpty(r.StartTime))
            {
                file = file.Where(x => x.estTime >= Convert.ToDateTime(r.StartTime)).ToList();
            }

            if (!string.IsNullOrEmpty(r.EndTime))
            {
                file = file.Where(x => x.estTime <= Convert.ToDateTime(r.EndTime)).ToList();
            }

            // With no bounds, the export covers only the last seven days, the same as the screen.
            if (string.IsNullOrEmpty(r.StartTime) && string.IsNullOrEmpty(r.EndTime))
            {
                file = file.Where(x => x.estTime <= DateTime.Now && x.estTime >= DateTime.Now.AddDays(-7)).ToList();
            }

            // An empty result returns an error payload instead of an empty workbook.
            if (file.Count == 0)
            {
                return jsonRtnManager.JsonErrorReturn("無查詢資料");
            }

            using (XLWorkbook wb = new XLWorkbook())
            {
                // The sheet is inserted at position 1, so it is the first sheet in the workbook.
                var worksheet = wb.Worksheets.Add("狀態估測訊息管理", 1);

                // Row 1 holds twelve headers, and the data begins in row 2.
                worksheet.Cell(1, 1).Value = "序號";
                worksheet.Cell(1, 2).Value = "饋線編號";
                worksheet.Cell(1, 3).Value = "圖標座號";
                worksheet.Cell(1, 4).Value = "迴路別";
                worksheet.Cell(1, 5).Value = "開關類別";
                worksheet.Cell(1, 6).Value = "估測時間";
                worksheet.Cell(1, 7).Value = "V_R(%)";
                worksheet.Cell(1, 8).Value = "V_S(%)";
                worksheet.Cell(1, 9).Value = "V_T(%)";
                worksheet.Cell(1, 10).Value = "I_R(%)";
                worksheet.Cell(1, 11).Value = "I_S(%)";
                worksheet.Cell(1, 12).Value = "I_T(%)";

                // InsertData writes one row per item, with columns in the property order of
                // SearchEstModels; that order must line up with the twelve headers above.
                worksheet.Cell(2, 1).InsertData(file);

                using (MemoryStream stream = new MemoryStream())
                {
                    wb.SaveAs(stream);
                    // Rewinds the stream after saving; ToArray copies the whole buffer whatever
                    // the position.
                    stream.Seek(0, SeekOrigin.Begin);

                    // The file name ends in the controller's timestamp, for example
                    // 狀態估測_20240101083000.xlsx.
                    return File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "狀態估測_" + datetime.ToString("yyyyMMddHHmmss") + ".xlsx");
                }

            }

        }      

        // 歷史告警篩選 匯出
        public ActionResult HistoryDetailExport(SearchFilter f)
        {
            // Each log row is copied into MsgLogDetail so that only the six fields matching the
            // six headers are written.
            List<MsgLogDetail> atbList = new List<MsgLogDetail>();

            SADMSDbContext db = new SADMSDbContext();
            // Same filters as GetMSGLogData, with exclusive time bounds.
            var view = (from x in db.MSGLOG orderby x.idx select x).ToList();

            if (!string.IsNullOrEmpty(f.EquipName))
            {
                view = view.Where(x => x.equipname.Contains(f.EquipName)).ToList();
            }

            if (!string.IsNullOrEmpty(f.StartTime))
            {
                view = view.Where(x => x.rectime > Convert.ToDateTime(f.StartTime)).ToList();
            }

            if (!string.IsNullOrEmpty(f.EndTime))
            {
                view = view.Where(x => x.rectime < Convert.ToDateTime(f.EndTime)).ToList();
            }

            foreach (var item in view.ToList())
            {
                atbList.Add(new MsgLogDetail
                {
                    idx = item.idx,
                    rectime = item.rectime,
                    unikey = item.unikey,
                    sitename = item.sitename,
                    pointname = item.pointname,
                    remark = item.remark

                });
            };

            // An empty result returns an error payload, and no file is produced.
            if (atbList.Count == 0)
            {
                return jsonRtnManager.JsonErrorReturn("無查詢資料");
            }

            using (XLWorkbook wb = new XLWorkbook())
            {
                var worksheet = wb.Worksheets.Add("饋線監控系統告警篩選", 1);

                worksheet.Cell(1, 1).Value = "編號";
                worksheet.Cell(1, 2).Value = "警報時間";
                worksheet.Cell(1, 3).Value = "設備編號";
                worksheet.Cell(1, 4).Value = "設備名稱";
                worksheet.Cell(1, 5).Value = "設備點";
                worksheet.Cell(1, 6).Value = "警報訊息";

                // Rows start below the header row, one per MsgLogDetail, with columns in that
                // class's property order.
                worksheet.Cell(2, 1).InsertData(atbList);

                using (MemoryStream stream = new MemoryStream())
                {
                    wb.SaveAs(stream);
                    stream.Seek(0, SeekOrigin.Begin);

                    // The equipment filter text appears in parentheses in the file name; when no
                    // filter was given, the parentheses are empty.
                    return File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "饋線監控系統告警篩選" + "(" + f.EquipName + ")" +
                        datetime.ToString("yyyyMMddHHmmss") + ".xlsx");
                }

            }

        }
    }

}
