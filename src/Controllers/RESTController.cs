/*
 * Exposes JSON endpoints over SADMSDbContext, and each action creates its own context. One
 * endpoint reshapes TransformationSetting rows into export parameters and grouped tree options.
 * One lists the switch IDs linked to an Ftulist code. Three read, add and update Msgfilter rules.
 * A rule keeps its third key field in y or z depending on scenario: the read endpoint merges these
 * into yorz, and insert and update split it back by scenario.
 */
using DALBERA.Models;
using DALBERA.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace DALBERA.Controllers
{
    public class RESTController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }

        [HttpGet]
        public JsonResult GetXMLSettings()
        {
            SADMSDbContext db = new SADMSDbContext();
            // Loads every TransformationSetting row into memory; the two queries below then split
            // that list by pclass, and rows with any other pclass are ignored.
            var t1 = db.TransformationSetting.Select(s => new TransformationSettingModels
            {
                pclass = s.pclass,
                parenttext = s.parenttext,
                ptext = s.ptext,
                pvariable = s.pvariable,
                pdefault = s.pdefault
            }).ToList();
            // Rows with pclass objectexport become flat parameter/text/default entries.
            var objectexport = t1.Where(x => x.pclass == "objectexport").Select(m => new objectexportsModels
            {
                parameter = m.pvariable,
                text = m.ptext,
                defaultvalue = m.pdefault
            }).ToList();
            // Rows are grouped by parenttext, so each parent label becomes one node holding its
            // rows in loaded order; for example, three rows with parenttext A and one with B give
            // two nodes with three and one children.
            var treeobjects = t1.Where(x => x.pclass == "treeobjects")
                .GroupBy(x => new { x.parenttext })
                .Select(m => new treeobjectsModel
                {
                    parenttext = m.Key.parenttext,
                    childrenobjects = m.Select(x => new Childrenobject
                    {
                        parameter = x.pvariable,
                        childtext = x.ptext,
                        defaultvalue = x.pdefault
                    }).ToList()
                }).ToList();
            // The response is a one-element list wrapping both collections, so clients read index
            // 0.
            List<XMLSettings> data = new List<XMLSettings>{
                new XMLSettings
            {
               objectexports = objectexport,
               treeobjects = treeobjects
                        }
                    };
            // AllowGet is needed because MVC otherwise refuses to return JSON to a GET request.
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Reachable as AiDiQuery/{id}, with the last path segment bound to id.
        /// </summary>
        [HttpGet]
        [System.Web.Mvc.Route("AiDiQuery/{id}")]
        public JsonResult AiDiQuery(string id)
        {
            List<string> switchs = new List<string>();
            SADMSDbContext db = new SADMSDbContext();
            // The whole Ftulist table is fetched and then filtered by codetxt1 in memory; an
            // unmatched id yields an empty switch list, not an error.
            var t1 = db.Ftulist.Select(s => new FtulistModels
            {
                tpclid = s.tpclid,
                loopid = s.loopid,
                codetxt1 = s.codetxt1,
                codetxt2 = s.codetxt2
            }).ToList();
            t1 = t1.Where(x => x.codetxt1 == id).ToList();
            for (int i = 0; i < t1.Count; i++)
            {
                FtulistModels item = t1[i];
                // Each switch ID joins tpclid and loopid with a hyphen, so tpclid 12 and loopid 3
                // give "12-3"; duplicates are kept.
                var sw = item.tpclid.ToString() + "-" + item.loopid.ToString();
                switchs.Add(sw);
            }
            // Wrapped as a one-element list, like GetXMLSettings.
            List<FtulistModels2> data = new List<FtulistModels2>
            {
                new FtulistModels2
            {
               switchs= switchs
                        }
                    };
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        //篩選條件
        [HttpGet]
        public JsonResult GetFilterCondition(string scenario = null, string t = null, string x = null, string yorz = null, string estab = null, bool? triggeralarm = null, bool? status = null)
        {
            SADMSDbContext db = new SADMSDbContext();
            // yorz takes y when y is not null and z otherwise, so one value stands for either
            // column; results are sorted by the logic key before filtering.
            var getfilter = db.Msgfilter.Select(s => new MsgfilterModels
            {
                t = s.t,
                x = s.x,
                yorz = (s.y==null)? s.z : s.y,
                logic = s.logic,
                scenario = s.scenario,
                description = s.description,
                estab = s.estab,
                triggeralarm = s.triggeralarm,
                status = s.status,
                logicdelete = s.logicdelete
            }).OrderBy(p=>p.logic).ToList();
            // Only rows whose logicdelete is exactly false survive. Each supplied parameter then
            // narrows the list by exact match, and null or empty strings and null booleans apply
            // no filter.
            getfilter = getfilter.Where(p => p.logicdelete == false).ToList();
            if (!string.IsNullOrEmpty(scenario)) getfilter = getfilter.Where(p => p.scenario == scenario).ToList();
            if (!string.IsNullOrEmpty(t)) getfilter = getfilter.Where(p => p.t == t).ToList();
            if (!string.IsNullOrEmpty(x)) getfilter = getfilter.Where(p => p.x == x).ToList();
            // Compares against the merged y/z value, so this one parameter matches either column.
            if (!string.IsNullOrEmpty(yorz)) getfilter = getfilter.Where(p => p.yorz == yorz).ToList();
            if (!string.IsNullOrEmpty(estab)) getfilter = getfilter.Where(p => p.estab == estab).ToList();
            if (triggeralarm.HasValue) getfilter = getfilter.Where(p => p.triggeralarm == triggeralarm).ToList();
            if (status.HasValue) getfilter = getfilter.Where(p => p.status == status).ToList();
            return Json(getfilter, JsonRequestBehavior.AllowGet);
        }

        //新增篩選條件
        [HttpPost]
        public ActionResult InsertFilterCondition(MsgfilterModels r)
        {
            SADMSDbContext db = new SADMSDbContext();

            Msgfilter I = new Msgfilter();
            
            // The scenario decides where yorz goes: 訊息篩選 stores neither y nor z, 操作對應 stores it in
            // y, and 控制失敗 stores it in z. Any other value returns 400 Bad Request without saving.
            if(r.scenario == "訊息篩選")
            {
                I = new Msgfilter
                {
                    scenario = r.scenario,
                    t = r.t,
                    x = r.x,
                    description = r.description,
                    estab = r.estab,
                    triggeralarm = r.triggeralarm,
                    status = r.status,
                    logicdelete = false
                };
            }else if(r.scenario == "操作對應")
            {
                I = new Msgfilter
                {
                    scenario = r.scenario,
                    t = r.t,
                    x = r.x,
                    y = r.yorz,
                    description = r.description,
                    estab = r.estab,
                    triggeralarm = r.triggeralarm,
                    status = r.status,
                    logicdelete = false
                };
            }
            else if (r.scenario == "控制失敗")
            {
                I = new Msgfilter
                {
                    scenario = r.scenario,
                    t = r.t,
                    x = r.x,
                    z = r.yorz,
                    description = r.description,
                    estab = r.estab,
                    triggeralarm = r.triggeralarm,
                    status = r.status,
                    logicdelete = false
                };
            }
            else return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest);

            db.Msgfilter.Add(I);
            db.SaveChanges();

            return Json(I, JsonRequestBehavior.AllowGet);
        }

        //修改篩選條件
        [HttpPatch]
        public ActionResult UpdateFilterCondition(MsgfilterModels r)
        {
            SADMSDbContext db = new SADMSDbContext();

            // Finds the rule by its logic key; an unknown key returns 404 before anything changes.
            var change = db.Msgfilter.Where(s => s.logic == r.logic).FirstOrDefault();
            if (change == null) return HttpNotFound();

            // With no scenario, only the soft-delete flag can change, and other fields in the
            // request are ignored.
            if (string.IsNullOrEmpty(r.scenario))
            {
                if (r.logicdelete != null)
                {
                    change.logicdelete = r.logicdelete;
                    using (SADMSDbContext filter = new SADMSDbContext())
                    {
                        // FILTERLIST rows pointing at this rule are updated through a second
                        // context and saved before the rule itself. Deleting the rule sets their
                        // filter_status to false, and restoring it sets it to true.
                        filter.FILTERLIST.Where(x => x.filter_logic == r.logic).ToList().ForEach(a =>
                        {
                            a.filter_status = (r.logicdelete == true) ? false : true;
                        });
                        filter.SaveChanges();
                    }
                }

                db.SaveChanges();
            }
            else
            {
                // Branches mirror InsertFilterCondition, and null or empty fields keep the stored
                // value, so a PATCH carries only the fields to change. An unrecognized scenario
                // changes nothing but still returns the rule.
                if (r.scenario == "訊息篩選")
                {
                    change.scenario = r.scenario;
                    // Unlike the other branches, this one leaves y and z untouched, so values from
                    // an earlier scenario remain.
                    if (!string.IsNullOrEmpty(r.t)) change.t = r.t;
                    if (!string.IsNullOrEmpty(r.x)) change.x = r.x;
                    if (!string.IsNullOrEmpty(r.description)) change.description = r.description;
                    if (!string.IsNullOrEmpty(r.estab)) change.estab = r.estab;
                    if (r.triggeralarm != null) change.triggeralarm = r.triggeralarm;
                    if (r.status != null) change.status = r.status;
                    if (r.logicdelete != null)
                    {
                        change.logicdelete = r.logicdelete;
                        using (SADMSDbContext filter = new SADMSDbContext())
                        {
                            filter.FILTERLIST.Where(x => x.filter_logic == r.logic).ToList().ForEach(a =>
                            {
                                a.filter_status = (r.logicdelete == true) ? false : true;
                            });
                            filter.SaveChanges();
                        }
                    }
                    db.SaveChanges();
                }
                else if (r.scenario == "操作對應")
                {
                    change.scenario = r.scenario;
                    if (!string.IsNullOrEmpty(r.t)) change.t = r.t;
                    if (!string.IsNullOrEmpty(r.x)) change.x = r.x;
                    if (!string.IsNullOrEmpty(r.yorz)) change.y = r.yorz;
                    // Clears z so only y holds the third field, keeping the y-or-z rule
                    // GetFilterCondition relies on.
                    change.z = null;
                    if (!string.IsNullOrEmpty(r.description)) change.description = r.description;
                    if (!string.IsNullOrEmpty(r.estab)) change.estab = r.estab;
                    if (r.triggeralarm != null) change.triggeralarm = r.triggeralarm;
                    if (r.status != null) change.status = r.status;
                    if (r.logicdelete != null)
                    {
                        change.logicdelete = r.logicdelete;
                        using (SADMSDbContext filter = new SADMSDbContext())
                        {
                            filter.FILTERLIST.Where(x => x.filter_logic == r.logic).ToList().ForEach(a =>
                            {
                                a.filter_status = (r.logicdelete == true) ? false : true;
                            });
                            filter.SaveChanges();
                        }
                    }
                    db.SaveChanges();
                }
                else if (r.scenario == "控制失敗")
                {
                    change.scenario = r.scenario;
                    if (!string.IsNullOrEmpty(r.t)) change.t = r.t;
                    if (!string.IsNullOrEmpty(r.x)) change.x = r.x;
                    if (!string.IsNullOrEmpty(r.yorz)) change.z = r.yorz;
                    // Likewise clears y, so z alone is used.
                    change.y = null;
                    if (!string.IsNullOrEmpty(r.description)) change.description = r.description;
                    if (!string.IsNullOrEmpty(r.estab)) change.estab = r.estab;
                    if (r.triggeralarm != null) change.triggeralarm = r.triggeralarm;
                    if (r.status != null) change.status = r.status;
                    if (r.logicdelete != null)
                    {
                        change.logicdelete = r.logicdelete;
                        using (SADMSDbContext filter = new SADMSDbContext())
                        {
                            filter.FILTERLIST.Where(x => x.filter_logic == r.logic).ToList().ForEach(a =>
                            {
                                a.filter_status = (r.logicdelete == true) ? false : true;
                            });
                            filter.SaveChanges();
                        }
                    }
                    db.SaveChanges();
                }
            }
          
            // Returns the tracked entity with all edits applied.
            return Json(change, JsonRequestBehavior.AllowGet);
        }
    }
}
