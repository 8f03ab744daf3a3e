-- PostgreSQL schema of the tables and columns that the program reads and writes.
-- The equipment tables that FSCLOOKUP.TABLENAME names and the "fsc-<FSC>-c0" PostGIS
-- tables are deployment data and are not created here.
CREATE EXTENSION IF NOT EXISTS postgis;

CREATE TABLE grouplist (group_id serial PRIMARY KEY, group_name text, create_time timestamp, update_time timestamp);
CREATE TABLE groupright (permitsno serial PRIMARY KEY, group_id int, permit_id int);
CREATE TABLE userlist (sno serial PRIMARY KEY, user_id text, user_pwd text, user_name text, group_id int,
  user_mail text, user_tel text, user_status int, create_time timestamp, update_time timestamp);
CREATE TABLE userlog (recordsno serial PRIMARY KEY, user_id text, record_id int, update_time timestamp);

CREATE TABLE fsclookup (lookupid int, fsc int, devicename text, tablename text, topology int);
CREATE TABLE connectivity (fsc int, ufid int, x int, y int, fdr1 int);
CREATE TABLE codelist (codenum int, codetxt text);
CREATE TABLE substation (tpclid text, engname text);
CREATE TABLE schemalookup (tablename text, englishname text, chinesename text);
CREATE TABLE changeinfo (equipname text, pointname text, remark text);
CREATE TABLE ftulist (tpclid text PRIMARY KEY, loopid text, codetxt1 text, codetxt2 text);
CREATE TABLE fcbi (nickname text, ai_ampr text, ai_amps text, ai_ampt text);
CREATE TABLE fcbv (nickname text, "AI_Volt" text);
CREATE TABLE castinfo_feed (nickname text, equipname text);

CREATE TABLE alertlist (alert_id serial PRIMARY KEY, alert_time timestamp, alert_key int, alert_sname text,
  alert_ename text, alert_pname text, alert_remark text, alert_level text, alert_res int, alert_status bool, alert_coor text);
CREATE TABLE filterlookup (filter_logicid int PRIMARY KEY, filter_remark text);
CREATE TABLE filterlist (filter_id serial PRIMARY KEY, filter_time timestamp, filter_key int, filter_sname text,
  filter_ename text, filter_pname text, filter_remark text, filter_level text, filter_logic int, filter_status bool, filter_coor text);
CREATE TABLE alertset (aset_id serial PRIMARY KEY, feedname text, device_coor text, device_type text, device_key int,
  device_pname text, aset_con text, aset_para text, aset_level text, aset_obj text, aset_estab text, aset_date timestamp, aset_status bool);
CREATE TABLE msglog (idx serial PRIMARY KEY, rectime timestamp, unikey int, sitename text, equipname text, pointname text,
  remark text, ackopr text, almlevel text, mfc text, sqn text);
CREATE TABLE msgfilter (logic serial PRIMARY KEY, t text, x text, y text, z text, scenario text, description text,
  estab text, triggeralarm bool, status bool, logicdelete bool);
CREATE TABLE transformationsetting (pclass text, parenttext text, pvariable text, ptext text, pdefault bool);
CREATE TABLE seresult ("SEid" serial PRIMARY KEY, feederid text, coordinate text, loopid text,
  se_va float8, se_vb float8, se_vc float8, se_ia float8, se_ib float8, se_ic float8,
  error_va float8, error_vb float8, error_vc float8, errorp_va float8, errorp_vb float8, errorp_vc float8,
  error_ia float8, error_ib float8, error_ic float8, errorp_ia float8, errorp_ib float8, errorp_ic float8,
  status bool, result_time timestamp);

CREATE TABLE castinfo_ftu (coordinate text PRIMARY KEY, tpclid text, confchnl int, begindi int, begindo int, beginai int,
  beginao int, simudi int, simuai int, ftutype text, switchno text, address text, provider text, ipaddr text, dnpaddr text,
  netsocket text, "Period" text, sitename text, feedname text, isfirst int, opened text, faultbus text);
CREATE TABLE configai (unikey int PRIMARY KEY, sitename text, equipname text, pointname text, pointunit text, ratio float8,
  "Offset" float8, loalm float8, loprealm float8, hiprealm float8, hialm float8, grpctrl text, "Option" text, memo text);
CREATE TABLE configdi (unikey int PRIMARY KEY, sitename text, equipname text, pointname text, statuson text, statusoff text,
  almlevel int, almmode int, equiptype int, grpctrl text, "Option" text, memo text);
CREATE TABLE realai (unikey int PRIMARY KEY, datavalue float8, almlevel int, alert int, bypass int, "Inhibit" int, nonejudge int, simulate int);
CREATE TABLE realdi (unikey int PRIMARY KEY, datavalue float8, almlevel int, alert int, bypass int, "Inhibit" int, nonejudge int, simulate int);
CREATE TABLE ai_record (unikey int, time timestamp, datavalue float8, PRIMARY KEY (unikey, time));
CREATE TABLE di_record (unikey int, time timestamp, datavalue float8, PRIMARY KEY (unikey, time));

-- Seed: one group holding every right, one enabled account (admin / admin).
INSERT INTO grouplist (group_name, create_time, update_time) VALUES ('系統管理者', now(), now());
INSERT INTO groupright (group_id, permit_id) SELECT 1, p FROM unnest(ARRAY[1, 2, 4, 9, 10, 12, 6, 7, 8, 14, 15, 16]) AS p;
INSERT INTO userlist (user_id, user_pwd, user_name, group_id, user_status, create_time, update_time)
  VALUES ('admin', 'jGl25bVBBBW96Qi9Te4V37Fnqchz/Eu4qB9vKrRIqRg=', '系統管理者', 1, 1, now(), now());
