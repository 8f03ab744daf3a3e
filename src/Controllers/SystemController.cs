/*
 * Serves the system-administration pages: user accounts, permission groups, an activity log, and
 * device history with an Excel export. Each list page has a full View action and a PartialView
 * action. Both build a complete List through a Get...Data method and then cut one page from it
 * with GetPagination; the partial variant also takes the search form. Edit actions return JSON and
 * first check the permission numbers held in fList. All database work goes through one
 * SADMSDbContext created in the constructor, and every create or update stamps the datetime value
 * taken when the controller was built.
 */
using System;
using System.Data;
using Npgsql;
using System.Linq;
using System.Collections.Generic;
using System.Web.Mvc;
using DALBERA.Models;
using DALBERA.ViewModels;
using DALBERA.Helpers;
using System.IO;
using ClosedXML.Excel;

namespace DALBERA.Controllers
{
    /// <summary>
    /// The UserAuthorize filter on the class applies to every action below, in addition to the
    /// per-action permission checks against fList.
    /// </summary>
    [UserAuthorize]
    [Route("[controller]")]
    public class SystemController : Controller
    {
        /// <summary>
        /// A single context serves each controller instance, so entities loaded and modified
        /// through it in one action are written by that action's next SaveChanges call.
        /// </summary>
        private readonly SADMSDbContext _db;

        /// <summary>
        /// Formatting to whole seconds and parsing back drops fractional seconds. The stored
        /// create_time and update_time values and the export file name therefore carry second
        /// precision. The value is fixed at construction, so every write from one instance gets the
        /// same timestamp.
        /// </summary>
        private readonly DateTime datetime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        private JsonRtnManager jsonRtnManager = new JsonRtnManager();

        /// <summary>
        /// These are the current user's permission ids, read once at construction. Every Contains
        /// check against a SystemAuthority value below reads this list, so a change in permissions
        /// is seen only by a later controller instance.
        /// </summary>
        private readonly List<int> fList = UserAuthorityTool.GetSystemAuth();
        public SystemController()
        {
            _db = new SADMSDbContext();
        }

        //帳號權限管理
        [Route("[action]/{id}")]
        public ActionResult Authority(int? id)
        {
            // The first load passes an empty SystemSearch, so every filter in GetAccountData falls
            // back to match-all. id is the 1-based page number, with 10 rows per page.
            return View(GetPagination(GetAccountData(new SystemSearch()), 10, id));
        }

        public ActionResult AccountMa(SystemSearch s, int? id)
        {
            // This action builds the same list as Authority, filtered by the posted search and
            // rendered as a partial for refreshing the table in place.
            return PartialView(GetPagination(GetAccountData(s), 10, id));
        }

        /// <summary>
        /// Each null search field is replaced by the row's own value, so that condition compares a
        /// column with itself and passes. For example, group_id null with both dates set filters
        /// only by update_time, inclusive at both ends. group_id is compared as text. The inner
        /// join drops users whose group_id has no Grouplist row. The method also fills ViewData
        /// with the group dropdown source and the edit flag.
        /// </summary>
        public List<Account> GetAccountData(SystemSearch s)
        {
            List<Account> list = new List<Account>();

            //撈清單資料
            var query = from a in _db.Userlist
                        join b in _db.Grouplist on a.group_id equals b.group_id
                        where
                        a.group_id.ToString() == (s.group_id ?? a.group_id.ToString())
                        && a.update_time >= (s._startdate ?? a.update_time) && a.update_time <= (s._enddate ?? a.update_time)
                        select new
                        {
                            a.user_id,
                            a.user_name,
                            a.group_id,
                            b.group_name,
                            a.update_time,
                            a.user_status
                        };
            // ToList runs the SQL once, and the rows are then copied into Account objects for the
            // view.
            foreach (var q in query.ToList())
            {
                list.Add(new Account()
                {
                    user_id = q.user_id,
                    user_name = q.user_name,
                    group_name = q.group_name,
                    update_time = q.update_time,
                    user_status = q.user_status
                });
            }

            //群組下拉選單
            string groupList = "";    //所有群組
            // This builds the dropdown source as id,name pairs joined by '#'. For example, groups
            // 1 Admin and 2 Ops give "1,Admin#2,Ops#", and the trailing '#' is then trimmed. With
            // no groups the string stays empty.
            foreach (Grouplist g in _db.Grouplist.ToList())
            {
                groupList += g.group_id.ToString() + "," + g.group_name + "#";
            }
            groupList = groupList.TrimEnd('#');
            ViewData["Grouplist"] = groupList;
            //編輯權限檢查
            ViewData["EditAuth"] = fList.Contains((int)SystemAuthority.SystemAccountMaEdit) ? "y" : "n";
            return list;
        }

        /// <summary>
        /// Data is returned only to callers holding SystemAccountMaEdit. The query is deferred
        /// until the JsonResult is serialized and yields an array of matching user rows, empty for
        /// an unknown id. The user_pwd sent out is the stored hash, which ModifyAccountDetail
        /// recognizes as unchanged when it comes back.
        /// </summary>
        public JsonResult GetAccountDetail(string id)
        {
            if (!fList.Contains((int)SystemAuthority.SystemAccountMaEdit))
                return jsonRtnManager.JsonErrorReturn("權限不足");
            List<Account> list = new List<Account>();

            //撈清單資料
            var query = from a in _db.Userlist
                        join b in _db.Grouplist on a.group_id equals b.group_id
                        where
                        a.user_id == id
                        select new
                        {
                            a.user_name,
                            a.user_id,
                            a.user_pwd,
                            a.group_id,
                            a.user_mail,
                            a.user_tel,
                            a.user_status
                        };
            return Json(query, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Insert or update is decided by whether user_id already exists, not by type alone. An
        /// unknown id is always inserted, whatever type says. A known id is updated only when type
        /// is the edit label; otherwise the request is refused as a duplicate. type is also echoed
        /// into the messages, and any exception, including one from SaveChanges, becomes the
        /// failure JSON.
        /// </summary>
        public JsonResult ModifyAccountDetail(Userlist userlist, string type)
        {
            try
            {
                if (fList.Contains((int)SystemAuthority.SystemAccountMaEdit))
                {
                    // The query is deferred, so each Count and First below sends its own SQL. The
                    // context hands back the same tracked entity each time, so the assignments
                    // accumulate on one object before SaveChanges.
                    IQueryable<Userlist> q = _db.Userlist.Where(x => x.user_id == userlist.user_id);
                    if (q.Count() == 0)
                    {
                        Userlist a = new Userlist()
                        {
                            user_name = userlist.user_name,
                            user_id = userlist.user_id,
                            user_pwd = SHATool.SHAEncrypt(userlist.user_pwd),
                            group_id = userlist.group_id,
                            user_mail = userlist.user_mail,
                            user_tel = userlist.user_tel,
                            user_status = userlist.user_status,
                            create_time = datetime,
                            update_time = datetime,
                        };
                        _db.Userlist.Add(a);

                        _db.SaveChanges();  //儲存帳號

                        return jsonRtnManager.JsonSuccessReturn(null, type + "成功!", null);
                    }
                    else
                    {
                        if (type == "編輯帳號")   //編輯
                        {
                            q.First().user_name = userlist.user_name;
                            q.First().user_id = userlist.user_id;
                            // If the client sends back the stored value unchanged, as delivered by
                            // GetAccountDetail, it is kept. Any other value is treated as a new
                            // plain password and hashed. For example, posting "newpass" stores
                            // SHAEncrypt("newpass").
                            q.First().user_pwd = userlist.user_pwd == q.First().user_pwd ? q.First().user_pwd : SHATool.SHAEncrypt(userlist.user_pwd);
                            q.First().group_id = userlist.group_id;
                            q.First().user_mail = userlist.user_mail;
                            q.First().user_tel = userlist.user_tel;
                            q.First().user_status = userlist.user_status;
                            // update_time is refreshed while create_time keeps its original value.
                            q.First().update_time = datetime;

                            _db.SaveChanges();

                            return jsonRtnManager.JsonSuccessReturn(null, type + "成功!", null);
                        }
                        else
                        {
                            return jsonRtnManager.JsonErrorReturn("帳號已存在");
                        }
                    }
                }
                // This line is reached only when SystemAccountMaEdit is missing.
                return jsonRtnManager.JsonErrorReturn("權限不足");
            }
            catch
            {
                return jsonRtnManager.JsonErrorReturn(type + "失敗!");
            }
        }

        //群組權限管理
        public ActionResult AuthGroupMa(int? id)
        {
            // Every group is loaded for paging, 5 per page.
            List<Grouplist> g = _db.Grouplist.Select(x => x).ToList();
            // The inner join yields one group_id per user, so a group appears once for each member
            // and groups with no users are absent. The view receives this list under the key
            // hasmanlist to tell which groups are in use.
            var tb = from a in _db.Userlist
                     join b in _db.Grouplist on a.group_id equals b.group_id
                     select new
                     {
                         b.group_id,
                     };
            List<int> hasMainList = new List<int>();
            foreach (var t in tb.ToList())
            {
                hasMainList.Add(t.group_id);
            }
            ViewData["hasmanlist"] = hasMainList;
            //編輯權限檢查
            ViewData["EditAuth"] = fList.Contains((int)SystemAuthority.SystemAuthGroupMaEdit) ? "y" : "n";
            return PartialView(GetPagination(g, 5, id));
        }

        /// <summary>
        /// The method returns the group's id, name and permission rows. Because the join starts
        /// from Groupright, a group with no permission rows gives an empty group_id and group_name
        /// and an empty permit_list, even if the group exists.
        /// </summary>
        public JsonResult GetAuthDetail(int id)
        {
            var query = from a in _db.Groupright
                        join b in _db.Grouplist on a.group_id equals b.group_id
                        where a.group_id == id
                        select new
                        {
                            a.group_id,
                            a.permit_id,
                            a.permitsno,
                            b.group_name,
                        };
            // FirstOrDefault followed by First runs the query again each time; First is reached
            // only when at least one row exists.
            string group_id = query.FirstOrDefault() == null ? "" : query.First().group_id.ToString();
            string group_name = query.FirstOrDefault() == null ? "" : query.First().group_name;
            List<object> list = new List<object>();
            foreach(var q in query.ToList())
            {
                list.Add(new
                {
                    permit_id = q.permit_id,
                    permitsno = q.permitsno,
                });
            }              
            return Json(new
            {
                group_id,
                group_name,
                permit_list = list
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Any type other than the add label is handled as an edit. The group name, and for edits
        /// the group_id, come from the first element, so all elements are expected to belong to one
        /// group. A null list makes Count throw and ends in the failure JSON.
        /// </summary>
        public JsonResult ModifyAuthGroupDetail(List<AuthGroup> authgroup, string type)
        {
            try
            {
                if (fList.Contains((int)SystemAuthority.SystemAuthGroupMaEdit))
                {
                    // An empty list gives an empty name, so an add with no rows creates a group
                    // named "" with no permissions, provided no group of that name exists.
                    string group_name = authgroup.Count() == 0 ? "" : authgroup.First().group_name.ToString();
                    if (type == "新增群組")   //新增
                    {
                        // Names must be unique. A duplicate is refused before insert, and the new
                        // id is later looked up by name.
                        IQueryable<Grouplist> g = _db.Grouplist.Where(x => x.group_name == group_name);
                        if (g.Count() == 0)
                        {
                            Grouplist group = new Grouplist()
                            {
                                group_name = group_name,
                                create_time = datetime,
                                update_time = datetime,
                            };
                            _db.Grouplist.Add(group);
                            // The first save makes the database assign group_id. The permission
                            // rows need that id, so they can only be built after this call.
                            _db.SaveChanges();

                            int group_id = _db.Grouplist.Where(x => x.group_name == group_name).First().group_id;
                            foreach (AuthGroup auth in authgroup)
                            {
                                //插入群組權限
                                Groupright groupright = new Groupright()
                                {
                                    group_id = group_id,
                                    permit_id = auth.permit_id,
                                };
                                _db.Groupright.Add(groupright);
                            }

                            // One save writes all permission rows. If it throws, the group saved
                            // above remains without them, and the catch returns the failure
                            // message.
                            _db.SaveChanges();
                            return jsonRtnManager.JsonSuccessReturn(null, type + "成功!", null);
                        }
                        else
                        {
                            return jsonRtnManager.JsonErrorReturn(type + "失敗，群組名稱不可重複!");
                        }
                    }
                    else    //編輯
                    {
                        // An edit only changes permit_id on rows matched by permitsno. Elements
                        // whose permitsno matches nothing are ignored, and no rows are added or
                        // removed, so a group's number of permissions does not change here.
                        foreach (AuthGroup auth in authgroup)
                        {
                            //更新群組權限
                            var q = _db.Groupright.Where(x => x.permitsno == auth.permitsno);
                            if (q.Count() > 0)
                            {
                                q.First().permit_id = auth.permit_id;
                            }
                        }

                        //更新群組時間
                        int group_id = authgroup.Count() == 0 ? 0 : authgroup.First().group_id;
                        var g = _db.Grouplist.Where(x => x.group_id == group_id);
                        if (g.Count() > 0)
                        {
                            g.First().update_time = datetime;
                        }

                        // Permit changes and the group timestamp are saved together.
                        _db.SaveChanges();
                        return jsonRtnManager.JsonSuccessReturn(null, type + "成功!", null);
                    }
                }
                return jsonRtnManager.JsonErrorReturn("權限不足");
            }
            catch
            {
                return jsonRtnManager.JsonErrorReturn(type + "失敗!");
            }
        }

        /// <summary>
        /// This action accepts POST only. It deletes the group and all its permission rows in one
        /// SaveChanges, so both removals commit together.
        /// </summary>
        [HttpPost]
        public JsonResult DeleteAuthGroup(string id)
        {
            if (fList.Contains((int)SystemAuthority.SystemAuthGroupMaEdit))
            {
                // Only an empty id is reported as a failure. An id that matches nothing still
                // reports success.
                if (!string.IsNullOrEmpty(id))
                {
                    //刪除群組
                    Grouplist group = _db.Grouplist.Where(x => x.group_id.ToString() == id).FirstOrDefault();
                    if (group != null)
                    {
                        _db.Grouplist.Remove(group);
                    }

                    //刪除群組權限
                    var groupright = _db.Groupright.Where(x => x.group_id.ToString() == id);
                    foreach (Groupright m in groupright.ToList())
                    {
                        _db.Groupright.Remove(m);
                    }

                    //儲存設定
                    _db.SaveChanges();
                    return jsonRtnManager.JsonSuccessReturn(null, "刪除成功!", null);
                }
                else
                {
                    return jsonRtnManager.JsonErrorReturn("刪除失敗!");
                }
            }
            return jsonRtnManager.JsonErrorReturn("權限不足");
        }


        //帳號操作紀錄
        public ActionResult Log(int? id)
        {
            // The log page starts unfiltered, with 10 rows per page.
            return View(GetPagination(GetLogData(new SystemSearch()), 10, id));
        }

        public ActionResult LogPartialView(int? id, SystemSearch s)
        {
            return PartialView(GetPagination(GetLogData(s), 10, id));
        }

        /// <summary>
        /// A null user_name is replaced by the row's own name, and a string contains itself, so the
        /// condition passes; otherwise it is a substring match. Dates work as in GetAccountData.
        /// The inner join drops log rows whose user_id is not in Userlist.
        /// </summary>
        public List<Log> GetLogData(SystemSearch s)
        {
            //撈清單資料
            var query = from a in _db.Userlog
                        join b in _db.Userlist on a.user_id equals b.user_id
                        where
                        b.user_name.Contains(s.user_name ?? b.user_name)
                        && a.update_time >= (s._startdate ?? a.update_time) && a.update_time <= (s._enddate ?? a.update_time)
                        select new
                        {
                            // record_id values 1 to 11 map to fixed labels inside the query. Any
                            // other id is shown as its number, so 12 becomes "12".
                            a.recordsno,
                            b.user_name,
                            a.update_time,
                            record_type = a.record_id == 1 ? "登入" :
                                          a.record_id == 2 ? "登出" :
                                          a.record_id == 3 ? "圖台定位" :
                                          a.record_id == 4 ? "發送UDP" :
                                          a.record_id == 5 ? "圖層套疊" :
                                          a.record_id == 6 ? "量測工具" :
                                          a.record_id == 7 ? "拓樸圖形結構演算" :
                                          a.record_id == 8 ? "連結性演算動畫" :
                                          a.record_id == 9 ? "剖面線工具" :
                                          a.record_id == 10 ? "開挖工具" :
                                          a.record_id == 11 ? "管距測量" : a.record_id.ToString(),
                        };
            // Rows keep the order the database returns, since no ordering is applied.
            var list = new List<Log>();
            foreach (var q in query.ToList())
            {
                list.Add(new Log()
                {
                    recordsno = q.recordsno,
                    user_name = q.user_name,
                    update_time = q.update_time,
                    record_type = q.record_type
                });
            }
            return list;
        }


        //設備歷史資料
        public ActionResult EquipHistory(int? id)
        {
            // With an empty SystemSearch the first load lists nothing, because GetEquipHistoryData
            // needs a type plus a feed name or coordinate.
            return View(GetPagination(GetEquipHistoryData(new SystemSearch()), 10, id));
        }

        public ActionResult EquipHistoryPartialView(int? id, SystemSearch s)
        {
            return PartialView(GetPagination(GetEquipHistoryData(s), 10, id));
        }

        /// <summary>
        /// The method requires equipType and at least one of feedName and coordinate; otherwise the
        /// list stays empty. For each matching Castinfo_ftu row it derives key ranges and lists the
        /// configured points in those ranges with their current value. Rows are grouped per
        /// Castinfo_ftu row, with Di before Ai in the combined case, and each row costs one or two
        /// extra queries.
        /// </summary>
        public List<EquipHistory> GetEquipHistoryData(SystemSearch s)
        {
            List<EquipHistory> list = new List<EquipHistory>();

            //裝置不為null且類型不為null
            if ((!string.IsNullOrEmpty(s.feedName) || !string.IsNullOrEmpty(s.coordinate)) && !string.IsNullOrEmpty(s.equipType))
            {
                //撈castinfo_ftu資料
                var castinfo = from a in _db.Castinfo_ftu
                               where (a.feedname.Contains(s.feedName) || a.coordinate.Contains(s.coordinate))
                               select new
                               {
                                   // nextdi and nextai are inclusive range ends, offset from the
                                   // begin values by ftutype. For example, S6 with begindi 200 and
                                   // beginai 500 gives 200..247 (48 keys) and 500..529 (30 keys).
                                   // An unlisted ftutype keeps the end equal to the begin value, a
                                   // range of one key.
                                   a.coordinate,
                                   a.feedname,
                                   a.ftutype,
                                   a.begindi,
                                   nextdi = a.ftutype == "S3" ? a.begindi + 23 :
                                            a.ftutype == "S4" ? a.begindi + 23 :
                                            a.ftutype == "S6" ? a.begindi + 47 :
                                            a.ftutype == "S23" ? a.begindi + 31 :
                                            a.ftutype == "S26" ? a.begindi + 55 : a.begindi,    //接終端例外走法
                                   a.beginai,
                                   nextai = a.ftutype == "S3" ? a.beginai + 14 :
                                            a.ftutype == "S4" ? a.beginai + 14 :
                                            a.ftutype == "S6" ? a.beginai + 29 :
                                            a.ftutype == "S23" ? a.beginai + 23 :
                                            a.ftutype == "S26" ? a.beginai + 47 : a.beginai    //接終端例外走法
                               };
                foreach (var q in castinfo.ToList())
                {
                    // "Di" and "Ai" each select one kind. Any other non-empty equipType falls
                    // through to the last branch and lists both kinds.
                    if (s.equipType == "Di")
                    {
                        //查詢數位符合的設備
                        //撈configdi配置與realdi即時撈到UniKey符合的資料
                        //條件為begindi到nextdi
                        var configdi = from a in _db.Configdi
                                       join b in _db.Realdi on a.unikey equals (int?)b.unikey
                                       where a.unikey >= q.begindi && a.unikey <= q.nextdi
                                       select new
                                       {
                                           a.unikey,
                                           a.sitename,
                                           a.equipname,
                                           a.pointname,
                                           b.datavalue,
                                           a.statuson,
                                           a.statusoff
                                       };
                        // Configdi.unikey is nullable, hence the int? cast in the join. The inner
                        // join keeps only configured points that also have a Realdi row.
                        foreach (var q2 in configdi.ToList())
                        {
                            // A value of 1 shows the point's statuson text, and anything else
                            // shows its statusoff text.
                            list.Add(new EquipHistory()
                            {
                                FeedName = q.feedname,
                                Coordinate = q.coordinate,
                                UniKey = q2.unikey,
                                SiteName = q2.sitename,
                                EquipName = q2.equipname,
                                PointName = q2.pointname,
                                DataValue = q2.datavalue == 1 ? q2.statuson : q2.statusoff,
                                EquipType = "Di"
                            });
                        }
                    }
                    else if (s.equipType == "Ai")
                    {
                        //查詢類比符合的設備
                        //撈configai配置與realai即時撈到UniKey符合的資料
                        //條件為beginai到nextai
                        var configai = from a in _db.Configai
                                       join b in _db.Realai on a.unikey equals (int?)b.unikey
                                       where a.unikey >= q.beginai && a.unikey <= q.nextai
                                       select new
                                       {
                                           a.unikey,
                                           a.sitename,
                                           a.equipname,
                                           a.pointname,
                                           b.datavalue
                                       };
                        // Analog values pass through without conversion.
                        foreach (var q2 in configai.ToList())
                        {
                            list.Add(new EquipHistory()
                            {
                                FeedName = q.feedname,
                                Coordinate = q.coordinate,
                                UniKey = q2.unikey,
                                SiteName = q2.sitename,
                                EquipName = q2.equipname,
                                PointName = q2.pointname,
                                DataValue = q2.datavalue,
                                EquipType = "Ai"
                            });
                        }
                    }
                    else    //全撈
                    {
                        //撈數位類
                        var configdi = from a in _db.Configdi
                                       join b in _db.Realdi on a.unikey equals (int?)b.unikey
                                       where a.unikey >= q.begindi && a.unikey <= q.nextdi
                                       select new
                                       {
                                           a.unikey,
                                           a.sitename,
                                           a.equipname,
                                           a.pointname,
                                           b.datavalue,
                                           a.statuson,
                                           a.statusoff
                                       };
                        // These are the same Di and Ai queries as the single-type branches, run
                        // one after the other for this Castinfo_ftu row.
                        foreach (var q2 in configdi.ToList())
                        {
                            list.Add(new EquipHistory()
                            {
                                FeedName = q.feedname,
                                Coordinate = q.coordinate,
                                UniKey = q2.unikey,
                                SiteName = q2.sitename,
                                EquipName = q2.equipname,
                                PointName = q2.pointname,
                                DataValue = q2.datavalue == 1 ? q2.statuson : q2.statusoff,
                                EquipType = "Di"
                            });
                        }
                        //撈類比類
                        var configai = from a in _db.Configai
                                       join b in _db.Realai on a.unikey equals (int?)b.unikey
                                       where a.unikey >= q.beginai && a.unikey <= q.nextai
                                       select new
                                       {
                                           a.unikey,
                                           a.sitename,
                                           a.equipname,
                                           a.pointname,
                                           b.datavalue
                                       };
                        foreach (var q2 in configai.ToList())
                        {
                            list.Add(new EquipHistory()
                            {
                                FeedName = q.feedname,
                                Coordinate = q.coordinate,
                                UniKey = q2.unikey,
                                SiteName = q2.sitename,
                                EquipName = q2.equipname,
                                PointName = q2.pointname,
                                DataValue = q2.datavalue,
                                EquipType = "Ai"
                            });
                        }
                    }
                }
            }
            // The edit flag is set even when the search was incomplete and the list is empty.
            ViewData["EditAuth"] = fList.Contains((int)SystemAuthority.SystemEquipHistoryEdit) ? "y" : "n";
            return list;
        }

        /// <summary>
        /// id is the page number of the detail table, 5 rows per page. The point is chosen by
        /// s.unikey and s.equipType: "Di" reads Di_record and any other value reads Ai_record. A
        /// missing date leaves that side of the time range open.
        /// </summary>
        public ActionResult HistoryDetailPartialView(int id, SystemSearch s)
        {
            List<HistoryDetail> list = new List<HistoryDetail>();
            if (s.equipType == "Di")
            {
                //撈數位
                var Di_record = from a in _db.Di_record
                                join b in _db.Configdi on a.unikey equals b.unikey
                                where
                                a.unikey == s.unikey
                                && a.time >= (s._startdate ?? a.time) && a.time <= (s._enddate ?? a.time)
                                select new
                                {
                                    a.datavalue,
                                    a.time,
                                    b.statuson,
                                    b.statusoff
                                };
                // Digital history is joined to Configdi only to turn 1 into statuson text and
                // other values into statusoff text.
                foreach (var q in Di_record.ToList())
                {
                    list.Add(new HistoryDetail()
                    {
                        DataValue = q.datavalue == 1 ? q.statuson : q.statusoff,
                        Time = q.time
                    });
                }
            }
            else
            {
                //撈類比
                var Ai_record = from a in _db.Ai_record
                                where
                                a.unikey == s.unikey
                                && a.time >= (s._startdate ?? a.time) && a.time <= (s._enddate ?? a.time)
                                select new
                                {
                                    a.datavalue,
                                    a.time
                                };
                foreach (var q in Ai_record.ToList())
                {
                    list.Add(new HistoryDetail()
                    {
                        DataValue = q.datavalue,
                        Time = q.time
                    });
                }
            }

            return PartialView(GetPagination(list, 5, id));
        }

        /// <summary>
        /// The method builds the same rows as HistoryDetailPartialView, unpaged, and returns them
        /// as an .xlsx download. With no rows it returns JSON carrying an error message instead of
        /// a file.
        /// </summary>
        public ActionResult HistoryDetailExport(SystemSearch s)
        {
            List<HistoryDetail> list = new List<HistoryDetail>();
            if (s.equipType == "Di")
            {
                //撈數位
                var Di_record = from a in _db.Di_record
                                join b in _db.Configdi on a.unikey equals b.unikey
                                where
                                a.unikey == s.unikey
                                && a.time >= (s._startdate ?? a.time) && a.time <= (s._enddate ?? a.time)
                                select new
                                {
                                    a.datavalue,
                                    a.time,
                                    b.statuson,
                                    b.statusoff
                                };
                foreach (var q in Di_record.ToList())
                {
                    list.Add(new HistoryDetail()
                    {
                        Time = q.time,
                        DataValue = q.datavalue == 1 ? q.statuson : q.statusoff
                    });
                }
            }
            else
            {
                //撈類比
                var Ai_record = from a in _db.Ai_record
                                where
                                a.unikey == s.unikey
                                && a.time >= (s._startdate ?? a.time) && a.time <= (s._enddate ?? a.time)
                                select new
                                {
                                    a.datavalue,
                                    a.time
                                };
                foreach (var q in Ai_record.ToList())
                {
                    list.Add(new HistoryDetail()
                    {
                        Time = q.time,
                        DataValue = q.datavalue
                    });
                }
            }

            if (list.Count == 0)
                return jsonRtnManager.JsonErrorReturn("無查詢資料");
            else
            {
                using (var workbook = new XLWorkbook())
                {
                    // The sheet is added at position 1 with two header cells in row 1. InsertData
                    // writes one row per list item starting at A2.
                    var worksheet = workbook.Worksheets.Add("設備歷史資料", 1);
                    worksheet.Cell(1, 1).Value = "日期";
                    worksheet.Cell(1, 2).Value = "數值";
                    worksheet.Cell(2, 1).InsertData(list);

                    using (var stream = new MemoryStream())
                    {
                        workbook.SaveAs(stream);
                        stream.Seek(0, SeekOrigin.Begin);
                        // The file name carries the unikey in parentheses, followed by the
                        // controller's timestamp as 14 digits in yyyyMMddHHmmss form.
                        return File(stream.ToArray(),
                        "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                        string.Format("設備歷史資料({0}){1}.xlsx", s.unikey, datetime.ToString("yyyyMMddHHmmss")));
                    }
                }
            }
        }

        /// <summary>
        /// The method turns a fully loaded list into one page. id is 1-based, and null or anything
        /// below 1 means page 1. For example, 23 items with limit 10 and id 3 give current 2, Skip
        /// 20 Take 10 returns 3 items, Total is ceil(2.3)=3 and Current is 3. An id past the end
        /// gives empty Data while Current still echoes it, and an empty list gives Total 0.
        /// </summary>
        public PaginationViewModel GetPagination<T>(List<T> list, int limit, int? id) where T : class
        {
            int count = list.Count();
            int current = id.HasValue && id.Value > 0 ? id.Value - 1 : 0;
            // Data is a deferred Skip/Take over the list, evaluated when the view enumerates it.
            IEnumerable<T> data = list.Skip(current * limit).Take(limit);
            // The division is done in double so a partial last page still counts: 20/10 gives 2
            // pages, but 21/10 gives 3.
            int total = (int)Math.Ceiling(Convert.ToDouble(count) / Convert.ToDouble(limit));
            var model = new PaginationViewModel
            {
                Data = data,
                Current = current + 1,
                Limit = limit,
                Count = count,
                Total = total
            };
            return model;
        }
    }
}
