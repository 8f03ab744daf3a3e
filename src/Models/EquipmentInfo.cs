/*
 * Builds a display record for one piece of equipment from PostgreSQL data and, for some owner
 * types, from two MySQL connections. GetEquipmentInfo resolves the class code to a device name and
 * a detail table, and reads coordinates and feeder from CONNECTIVITY. It then loads the detail
 * row, the owner's row and their column-name translations into one DataSet under fixed table
 * names. Those tables become key/value lists with translated keys. When the owner class is 407 or
 * 411, GetRealtimeData merges configured analog and digital points with their live values, and the
 * result is attached as RealtimeDataTable.
 */
using Newtonsoft.Json;
using PostgreSqlController.Postgresql;
using System;
using System.Collections.Generic;
using System.Data;
using SupergeoUtility.LOG;
using SupergeoUtility.Utility;
using MySql.Data.MySqlClient;
using System.Configuration;
using MySql.Data.Types;
using System.Linq;

namespace DALBERA.Models
{
    public class EquipmentInfo
    {
        public string EquipmentClassName { get; set; }
        public int iEquipmentSerial { get; set; }

        /// <summary>
        /// Set only on the early-return path for classes without a detail table; on the full path
        /// it stays null.
        /// </summary>
        public string DEVICENAME { get; set; }
        /// <summary>
        /// One entry per detail-table column, in column order, keyed by the translated name when a
        /// translation exists and by the raw column name otherwise.
        /// </summary>
        public List<clsKeyValue> BasicInfo { get; set; }
        public List<clsKeyValue> OwnerInfo { get; set; }

        /// <summary>
        /// Stays null unless the owner lookup produced a "Realtime" table.
        /// </summary>
        public DataTable RealtimeDataTable { get; set; }
        public string FeederID { get; set; } = "";
        /// <summary>
        /// WKT text of the equipment geometry, or empty when no geometry row exists.
        /// </summary>
        public string PositionInformation { get; set; }

        /// <summary>
        /// Comes from CONNECTIVITY after Convert.ToInt32, which rounds to a whole number; it is
        /// double.MinValue when no connectivity row was found.
        /// </summary>
        public double X { get; set; }

        public double Y { get; set; }

        public double Power { get; set; } = 0;

        /// <summary>
        /// Protected, so outside code gets instances only through GetEquipmentInfo; the lists start
        /// empty so callers can add to them without null checks.
        /// </summary>
        protected EquipmentInfo()
        {
            BasicInfo = new List<clsKeyValue>();
            OwnerInfo = new List<clsKeyValue>();
        }

        /// <summary>
        /// Runs every PostgreSQL query through the caller's PostgreSqlAccess. A non-empty FeederID
        /// argument is kept as is and is only looked up when empty. Throws ArgumentException when
        /// the class code has no FSCLOOKUP row.
        /// </summary>
        public static EquipmentInfo GetEquipmentInfo(int EquipmentClassCode, int EquipmentID, string FeederID, ref PostgreSqlAccess PSA)
        {
            // Prefix added to most log lines so entries from one call can be matched by class code
            // and equipment ID.
            string strPrevLogPrefix = $"設備FSC:{EquipmentClassCode},設備OID:{EquipmentID},";

            EquipmentInfo ei = new EquipmentInfo();

            NormalTextLog.Normal($"{strPrevLogPrefix}EquipmentInfo.GetEquipmentInfo函數啟動", "EquipmentInfo.GetEquipmentInfo", "(System)");

            PostgreSqlCommand SelectCmd = new PostgreSqlCommand("select DEVICENAME,TABLENAME,FSC from FSCLOOKUP where FSC=@TID");
            SelectCmd.AddParameter("@TID", EquipmentClassCode);
            DataTable dtEquipment = PSA.ExecuteQuery(SelectCmd);
            // An unknown class code stops here, before any other query runs.
            if (dtEquipment.Rows.Count == 0)
            {
                throw new ArgumentException($"設備類別碼({EquipmentClassCode.ToString()})無效。");
            }
            NormalTextLog.Normal($"{strPrevLogPrefix}設備類別碼有效性檢查PASSED", "EquipmentInfo.GetEquipmentInfo", "(System)");

            //讀取座標值
            int? X = null, Y = null;

            //傳入TID,OID加入位置資訊

            int iFeeder = int.MinValue;
            double dPoewer = 0; //kW
            // Only the first matching row is used. With no row, X and Y stay null and no feeder
            // lookup happens, so an empty FeederID stays empty.
            SelectCmd = new PostgreSqlCommand("select X,Y,FDR1 from CONNECTIVITY where FSC=@TID and UFID=@OID");//根據TID和OID查 設備座標
            SelectCmd.AddParameter("@TID", EquipmentClassCode);
            SelectCmd.AddParameter("@OID", EquipmentID);
            DataTable dtConnectivity = PSA.ExecuteQuery(SelectCmd);
            if (dtConnectivity.Rows.Count > 0)
            {
                X = Convert.ToInt32(dtConnectivity.Rows[0]["X"]);
                Y = Convert.ToInt32(dtConnectivity.Rows[0]["Y"]);
                iFeeder = Convert.ToInt32(dtConnectivity.Rows[0]["FDR1"]);
                
                NormalTextLog.Normal($"{strPrevLogPrefix}抓到座標值是TWD67座標下X={X.ToString()},y={Y.ToString()}", "EquipmentInfo.GetEquipmentInfo", "(System)");

                if (string.IsNullOrEmpty(FeederID))  // 只有在 FeederID 為空時才查表
                {
                    try
                    {
                        NormalTextLog.Normal($"{strPrevLogPrefix}原無饋線編號,抓饋線編號先抓到FDR1值為{iFeeder}", null, "(System)");
                        SelectCmd = new PostgreSqlCommand("select CODETXT from CODELIST where CODENUM=@FDR");
                        SelectCmd.AddParameter("@FDR", iFeeder);
                        // Rows[0] throws when CODELIST has no row for the FDR1 code; the catch
                        // below then turns that into an empty feeder ID.
                        FeederID = PSA.ExecuteQuery(SelectCmd).Rows[0][0].ToString();
                        NormalTextLog.Normal($"傳入FDR={iFeeder},得到饋線編號為{FeederID}", null, "(System)");
                    }
                    catch (Exception e)
                    {
                        NormalTextLog.ErrorOccur(ref e, null, "", "(System)");
                        // Any lookup failure is logged and swallowed, so the method goes on with
                        // an empty feeder instead of failing.
                        FeederID = string.Empty;
                    }
                }
            }

            // A class with exactly one lookup row and an empty TABLENAME has no detail table. It
            // returns here with only feeder, names and serial set, so X and Y keep 0,
            // PositionInformation stays null and both lists stay empty.
            if (dtEquipment.Rows.Count == 1 && dtEquipment.Rows[0]["TABLENAME"].ToString().Length == 0)
            {
                ei.FeederID = FeederID;
                ei.EquipmentClassName = dtEquipment.Rows[0]["DEVICENAME"].ToString();
                ei.DEVICENAME = ei.EquipmentClassName;
                ei.iEquipmentSerial = EquipmentID;

                return ei;
            }

            // When several lookup rows exist, the first one's table and device name win.
            string TABLENAME = dtEquipment.Rows[0]["TABLENAME"].ToString();
            ei.EquipmentClassName = dtEquipment.Rows[0]["DEVICENAME"].ToString();
            NormalTextLog.Normal($"傳入TID={EquipmentClassCode.ToString()},得到表格名稱={TABLENAME}", null, "(System)");

            //查詢該設備詳細資訊
            SelectCmd = new PostgreSqlCommand($"select * from {TABLENAME} where UFID=@OID");
            SelectCmd.AddParameter("@OID", EquipmentID);

            DataSet ds = new DataSet();
            // Results are added to ds under the name given here, and every later step reads them
            // back by that name.
            PSA.ExecuteQuery(SelectCmd, ref ds, "EquipmentInfo");
            NormalTextLog.Normal($"{strPrevLogPrefix}表格名稱={TABLENAME},基本設備資訊查詢完成", null, "(System)");

            // The owner lookup runs only when both values end up non-null.
            int? OwnerTypeClassCode = null;
            int? OwnerID = null;

            //如果有"擁有者編號"(OWNERFSC)欄位,抓出來。
            if (ds.Tables["EquipmentInfo"].Columns.Contains("OWNERFSC")
                && ds.Tables["EquipmentInfo"].Columns.Contains("OWNERUFID"))
            {
                // Reads Rows[0] without a row check, so an equipment ID missing from the detail
                // table throws here. A null owner ID leaves OwnerID null, so no owner is looked up.
                OwnerTypeClassCode = Convert.ToInt32(ds.Tables["EquipmentInfo"].Rows[0]["OWNERFSC"]);
                OwnerID = ds.Tables["EquipmentInfo"].Rows[0]["OWNERUFID"] == DBNull.Value ? (int?)null : Convert.ToInt32(ds.Tables["EquipmentInfo"].Rows[0]["OWNERUFID"]);
            }


            //語系翻譯表查詢
            SelectCmd = new PostgreSqlCommand("select ENGLISHNAME,CHINESENAME from SCHEMALOOKUP where TABLENAME=@TABLENAME");
            // Translation pairs for the detail table are stored as "Translation" and used when
            // renaming BasicInfo keys.
            SelectCmd.AddParameter("@TABLENAME", TABLENAME);
            PSA.ExecuteQuery(SelectCmd, ref ds, "Translation");
            NormalTextLog.Normal($"表格名稱={TABLENAME},欄位名稱翻譯資訊查詢完成", null, "(System)");

            //如果第一個表格查到擁有者資訊,就要開始查找擁有者資訊
            if (OwnerTypeClassCode != null && OwnerID != null)
            {
                // The owner class is resolved through the same lookup; a missing row or empty
                // table name skips every owner step.
                SelectCmd = new PostgreSqlCommand("select DEVICENAME,TABLENAME from FSCLOOKUP where FSC=@TID");
                SelectCmd.AddParameter("@TID", OwnerTypeClassCode);
                DataTable dtOwner = PSA.ExecuteQuery(SelectCmd);
                string TABLENAME_OWNER = (dtOwner.Rows.Count > 0) ? dtOwner.Rows[0]["TABLENAME"].ToString() : string.Empty;

                NormalTextLog.Normal($"傳入擁有者TID={OwnerTypeClassCode.ToString()},得到表格名稱={TABLENAME_OWNER}", null, "(System)");

                if (!string.IsNullOrEmpty(TABLENAME_OWNER))
                {
                    SelectCmd = new PostgreSqlCommand($"select * from {TABLENAME_OWNER} where UFID=@OID");
                    SelectCmd.AddParameter("@OID", OwnerID);
                    // The owner's row goes into ds as "OwnerEquipmentInfo".
                    PSA.ExecuteQuery(SelectCmd, ref ds, "OwnerEquipmentInfo");

                    SelectCmd = new PostgreSqlCommand("select ENGLISHNAME,CHINESENAME from SCHEMALOOKUP where TABLENAME=@TABLENAME");
                    SelectCmd.AddParameter("@TABLENAME", TABLENAME_OWNER);
                    // The owner table's translations go into ds as "OwnerTranslation".
                    PSA.ExecuteQuery(SelectCmd, ref ds, "OwnerTranslation");
                    NormalTextLog.Normal($"表格名稱={TABLENAME_OWNER},欄位名稱翻譯資訊查詢完成,共{ds.Tables["OwnerTranslation"].Rows.Count.ToString()}筆", null, "(System)");

                    // The owner table must have a TPCLID column on this path, because the indexer
                    // throws when the column is missing.
                    if ((OwnerTypeClassCode.Value == 407 || OwnerTypeClassCode.Value == 411) && ds.Tables["OwnerEquipmentInfo"].Rows.Count > 0)//變壓器FLT要秀出實時值
                    {
                        string strTPCLID = ds.Tables["OwnerEquipmentInfo"].Rows[0]["TPCLID"].ToString();
                        DataTable dtRealDTa = GetRealtimeData(strTPCLID, ref PSA);

                        // GetRealtimeData returns null when the TPCLID matches no FTU row, so no
                        // "Realtime" table is added and RealtimeDataTable stays null.
                        if (dtRealDTa != null)
                        {
                            // Renamed so the later Contains("Realtime") check can find it.
                            dtRealDTa.TableName = "Realtime";
                            ds.Tables.Add(dtRealDTa);
                        }
                    }
                }
            }



            //轉換EquipmentInfo表格上的欄位名稱

            NormalTextLog.Normal($"開始轉換基本設備資訊的欄位名稱......", null, "(System)");
            foreach (DataColumn column in ds.Tables["EquipmentInfo"].Columns)
            {
                string strColumnName = column.ColumnName;
                // DBNull values come out of ToString as empty strings, so a NULL column appears as
                // an empty value.
                string strColumnData = ds.Tables["EquipmentInfo"].Rows[0][strColumnName].ToString();

                // The first matching translation's CHINESENAME replaces the key; with no match the
                // raw column name is kept.
                DataRow[] dr = ds.Tables["Translation"].Select("ENGLISHNAME='" + strColumnName + "'");

                if (dr.Length != 0)
                {
                    strColumnName = dr[0]["CHINESENAME"].ToString();
                }
                ei.BasicInfo.Add(new clsKeyValue() { strKey = strColumnName, objValue = strColumnData });
            }
            NormalTextLog.Normal($"轉換基本設備資訊的欄位名稱完畢。", null, "(System)");
            //轉換欄位名稱結束

            if (ds.Tables.Contains("OwnerEquipmentInfo") && ds.Tables["OwnerEquipmentInfo"].Rows.Count > 0)
            {
                NormalTextLog.Normal($"開始轉換擁有者設備資訊的欄位名稱......", null, "(System)");

                // Every owner translation pair is logged before the renaming.
                foreach (DataRow dr in ds.Tables["OwnerTranslation"].Rows)
                {
                    NormalTextLog.Normal($"欄位名稱：{dr["ENGLISHNAME"].ToString()},對應中文名稱：{dr["CHINESENAME"].ToString()}", null, "(System)");
                }

                foreach (DataColumn column in ds.Tables["OwnerEquipmentInfo"].Columns)
                {
                    string strColumnName = column.ColumnName;
                    string strColumnData = ds.Tables["OwnerEquipmentInfo"].Rows[0][strColumnName].ToString();

                    // 先嘗試用原始欄位名稱比對
                    DataRow[] dr = ds.Tables["OwnerTranslation"].Select("ENGLISHNAME='" + strColumnName + "'");

                    if (dr.Length != 0)
                    {
                        strColumnName = dr[0]["CHINESENAME"].ToString();
                    }
                    else
                    {
                        // 如果找不到，再嘗試大寫比對
                        dr = ds.Tables["OwnerTranslation"].Select("ENGLISHNAME='" + strColumnName.ToUpper() + "'");
                        if (dr.Length != 0)
                        {
                            strColumnName = dr[0]["CHINESENAME"].ToString();
                        }

                    }

                    // A column with no translation under either spelling keeps its original name
                    // as the key.
                    ei.OwnerInfo.Add(new clsKeyValue() { strKey = strColumnName, objValue = strColumnData });
                }
                NormalTextLog.Normal($"轉換擁有者設備資訊的欄位名稱完畢。", null, "(System)");
            }

            if (ds.Tables.Contains("Realtime"))
            {
                ei.RealtimeDataTable = ds.Tables["Realtime"];
            }
            // Stores the final feeder ID: the caller's value, the looked-up text, or empty after a
            // failed lookup.
            ei.FeederID = FeederID;

            //加入流水號
            ei.iEquipmentSerial = EquipmentID;

            //這股一定得抓一次
            SelectCmd = new PostgreSqlCommand($"select ST_ASTEXT(GEOM) from \"fsc-{dtEquipment.Rows[0]["FSC"].ToString()}-c0\" where OID=@OID");
            // The geometry table name comes from the FSC column. Class 101, for example, gives
            // "fsc-101-c0", matched on OID equal to the equipment ID.
            SelectCmd.AddParameter("@OID", EquipmentID);
            DataTable dtEquipCorr = PSA.ExecuteQuery(SelectCmd);

            // double.MinValue marks a missing connectivity row, which keeps it apart from a real 0
            // coordinate.
            ei.X = X != null ? (double)X : double.MinValue;
            ei.Y = Y != null ? (double)Y : double.MinValue;
            // ST_ASTEXT returns the geometry as WKT text; only the first row is used.
            ei.PositionInformation = dtEquipCorr.Rows.Count > 0 ? dtEquipCorr.Rows[0][0].ToString() : string.Empty;
            ei.Power = dPoewer;

            return ei;
        }

        /// <summary>
        /// Returns one row per configured analog ('A') and digital ('D') point for the given
        /// coordinate, with columns tbl, unikey, tpclid, sitename, equipname, pointname, pointunit
        /// and datavalue, filled with live values. Returns null when the coordinate matches no
        /// CastInfo_Ftu row. Exceptions reach the caller.
        /// </summary>
        public static DataTable GetRealtimeData(string TaipowerCoordinate, ref PostgreSqlAccess PSA)
        {
            DataTable dtBuild = new DataTable();
            DataTable dtCastInfo_FTU = new DataTable();
            DataTable dtTableConfig = new DataTable();

            int BeginDI = 0;
            int NextDI = 0;
            int BeginAi = 0;
            int NextAi = 0;


            try
            {
                // The configuration database comes from the MariaCF appSetting, and the live-value
                // database from MariaRL below.
                using (MySqlConnection mcn = new MySqlConnection(ConfigurationManager.AppSettings["MariaCF"].ToString()))
                {
                    mcn.Open();
                    // The FTUTYPE sets the inclusive point ranges. An S6 with BEGINAI 100 and
                    // BEGINDI 200 covers AI 100..129 (30 points) and DI 200..247 (48 points). For
                    // any FTUTYPE other than the five listed, the CASE gives NULL.
                    MySqlDataAdapter mda = new MySqlDataAdapter("select COORDINATE,FEEDNAME,FTUTYPE,BEGINAI,BEGINDI," +
                            "(case when FTUTYPE='S3' then BEGINDI+23 when FTUTYPE='S4' then BEGINDI+23 when FTUTYPE='S6' then BEGINDI+47 when FTUTYPE='S23' then BEGINDI+31 when FTUTYPE='S26' then BEGINDI+55 end)as NEXTDI," +
                            "(case when FTUTYPE='S3' then BEGINAI+14 when FTUTYPE='S4' then BEGINAI+14 when FTUTYPE='S6' then BEGINAI+29 when FTUTYPE='S23' then BEGINAI+23 when FTUTYPE='S26' then BEGINAI+47 end)as NEXTAI " +
                            "from CastInfo_Ftu where COORDINATE=@TPCCOORDINATE", mcn);
                    mda.SelectCommand.Parameters.AddWithValue("@TPCCOORDINATE", TaipowerCoordinate);
                    mda.Fill(dtCastInfo_FTU);
                    NormalTextLog.Normal("台電圖號座標:" + TaipowerCoordinate + ",第一段SQL END", "EquipmentInfo.GetRealtimeData", "(System)");
                    mda.Dispose();

                    // Only the first matching FTU row is used.
                    if (dtCastInfo_FTU.Rows.Count >= 1)
                    {
                        DataRow row = dtCastInfo_FTU.Rows[0];
                        BeginDI = Convert.ToInt32(row["BEGINDI"]);
                        NextDI = Convert.ToInt32(row["NEXTDI"]);
                        BeginAi = Convert.ToInt32(row["BEGINAI"]);
                        NextAi = Convert.ToInt32(row["NEXTAI"]);

                        // DATAVALUE starts as an empty placeholder that is filled after the live
                        // query. TPCLID echoes the input so every row carries its coordinate. The
                        // 'A'/'D' tag keeps AI and DI keys apart when UNIKEY values overlap.
                        MySqlDataAdapter mdaConfig = new MySqlDataAdapter("(select 'A' as TBL,CA.UNIKEY,@TPCLID as TPCLID,CA.SITENAME,CA.EQUIPNAME,CA.POINTNAME,CA.POINTUNIT,'' as DATAVALUE from ConfigAi CA " +
                            " where CA.UNIKEY between @FROMAI and @TOAI)" +
                            "union(select 'D' as TBL,CD.UNIKEY,@TPCLID as TPCLID,CD.SITENAME,CD.EQUIPNAME,CD.POINTNAME,'' as POINTUNIT,'' as DATAVALUE from ConfigDi CD" +
                            " where CD.UNIKEY between @FROMDI and @TODI)", mcn);

                        mdaConfig.SelectCommand.Parameters.AddWithValue("@TPCLID", TaipowerCoordinate);
                        mdaConfig.SelectCommand.Parameters.AddWithValue("@FROMAI", BeginAi);
                        mdaConfig.SelectCommand.Parameters.AddWithValue("@TOAI", NextAi);
                        mdaConfig.SelectCommand.Parameters.AddWithValue("@FROMDI", BeginDI);
                        mdaConfig.SelectCommand.Parameters.AddWithValue("@TODI", NextDI);
                        mdaConfig.Fill(dtTableConfig);
                    }

                    mcn.Close();
                }

                // Live values are read only when an FTU row was found, so the ranges are real.
                if (dtCastInfo_FTU.Rows.Count >= 1)
                {
                    using (MySqlConnection mcn = new MySqlConnection(ConfigurationManager.AppSettings["MariaRL"].ToString()))
                    {
                        mcn.Open();

                        // A NULL analog value becomes '0'. A digital value of 1 gives 'ON', and
                        // anything else, NULL included, gives 'OFF'.
                        MySqlDataAdapter mdaValue = new MySqlDataAdapter("(select 'A'as TBL,UNIKEY,CAST(if(DATAVALUE is not null,DATAVALUE,0) as CHAR(20))as DATAVALUE from RealAi " +
                            "where UNIKEY between @FROMAI and @TOAI)union(select 'D' as TBL,UNIKEY,if(DATAVALUE=1,'ON','OFF')as DATAVALUE from RealDi where UNIKEY between @FROMDI and @TODI)", mcn);
                        mdaValue.SelectCommand.Parameters.AddWithValue("@FROMAI", BeginAi);
                        mdaValue.SelectCommand.Parameters.AddWithValue("@TOAI", NextAi);
                        mdaValue.SelectCommand.Parameters.AddWithValue("@FROMDI", BeginDI);
                        mdaValue.SelectCommand.Parameters.AddWithValue("@TODI", NextDI);
                        DataTable dtValue = new DataTable();
                        mdaValue.Fill(dtValue);

                        for (int i = 0; i < dtTableConfig.Rows.Count; i++)
                        {
                            String TBL = dtTableConfig.Rows[i]["TBL"].ToString();
                            String strUNIKEY = dtTableConfig.Rows[i]["UNIKEY"].ToString();

                            // Config and live rows are matched on tag plus key, both compared as
                            // strings.
                            DataRow[] dr = dtValue.Rows.Cast<DataRow>().
                            Where(x => x["TBL"].ToString() == TBL && x["UNIKEY"].ToString() == strUNIKEY).ToArray();

                            // A configured point with no live row keeps an empty value.
                            dtTableConfig.Rows[i]["DATAVALUE"] = dr.Length > 0 ? dr[0]["DATAVALUE"].ToString() : string.Empty;
                            dtTableConfig.AcceptChanges();
                        }

                        // Column names are lowercased, so callers must read the result by
                        // lowercase names.
                        for (int i = 0; i < dtTableConfig.Columns.Count; i++)
                        {
                            dtTableConfig.Columns[i].ColumnName = dtTableConfig.Columns[i].ColumnName.ToLower();
                            dtTableConfig.AcceptChanges();
                        }

                        mcn.Close();
                    }
                }

                return dtCastInfo_FTU.Rows.Count >= 1 ? dtTableConfig : null;
            }
            catch (Exception ex) {
                throw ex;
            }
        }

    }
}
