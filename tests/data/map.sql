-- Test data of the map page jobs: equipment classes and tables, feeders, alerts, loads.
DELETE FROM fsclookup WHERE fsc IN (108, 114, 407, 901, 902, 903);
INSERT INTO fsclookup VALUES (9108, 108, '斷路器', 't_breaker', 1), (9114, 114, '饋線', 't_feederline', 1),
  (9407, 407, '變壓器', 't_transformer', 0), (9901, 901, '開關', 't_switch', 1), (9902, 902, '標示', '', 0), (9903, 903, '電桿', 't_pole', 0);
DELETE FROM codelist WHERE codenum IN (501, 502);
INSERT INTO codelist VALUES (501, 'AB12'), (502, 'CD34');
DELETE FROM substation WHERE engname = 'AB';
INSERT INTO substation VALUES ('S-AB', 'AB');
DELETE FROM connectivity WHERE fsc IN (108, 901, 902);
INSERT INTO connectivity VALUES (901, 1, 300000, 2700000, 501), (901, 2, 300100, 2700100, 501), (902, 1, 1, 2, 501), (108, 1, 0, 0, 502), (108, 2, 0, 0, 501);
DROP TABLE IF EXISTS t_switch, t_transformer, t_pole, t_breaker, t_feederline, "fsc-901-c0";
CREATE TABLE t_switch (ufid int, name text, ownerfsc int, ownerufid int, tpclid text);
INSERT INTO t_switch VALUES (1, 'SW1', 407, 1, NULL), (2, 'SW2', 903, 1, NULL), (3, 'SW3', 0, 0, 'F0001'), (4, 'SW4', 0, 0, 'F0002'),
  (5, 'SW5', 903, 0, NULL), (6, 'SW6', 407, 0, NULL), (7, 'SW7', 903, NULL, NULL);
CREATE TABLE t_transformer (ufid int, tpclid text);
INSERT INTO t_transformer VALUES (1, 'C1234');
CREATE TABLE t_pole (ufid int, polename text);
INSERT INTO t_pole VALUES (1, 'P1');
CREATE TABLE t_breaker (ufid int);
CREATE TABLE t_feederline (ufid int, ownerfsc int, ownerufid int);
INSERT INTO t_feederline VALUES (1, 901, 3), (2, 901, 4);
CREATE TABLE "fsc-901-c0" (oid int, geom geometry);
INSERT INTO "fsc-901-c0" VALUES (1, ST_GeomFromText('POINT(121 25)'));
DELETE FROM schemalookup WHERE tablename IN ('t_switch', 't_transformer');
INSERT INTO schemalookup VALUES ('t_switch', 'name', '名稱'), ('t_transformer', 'TPCLID', '圖號座標');
DELETE FROM alertlist WHERE alert_sname LIKE 'map-%';
INSERT INTO alertlist (alert_time, alert_key, alert_sname, alert_level, alert_status, alert_coor) VALUES
  (now(), 1, 'map-alert', '1', true, 'C1234'), (now(), 2, 'map-nocoor', '1', true, ''), (now(), 3, 'map-off', '1', false, 'C1234');
DELETE FROM filterlist WHERE filter_sname LIKE 'map-%';
INSERT INTO filterlist (filter_time, filter_key, filter_sname, filter_ename, filter_level, filter_logic, filter_status, filter_coor) VALUES
  (now(), 4, 'map-filter', 'C1234', '1', 1, true, 'C1234');
-- Loads: breaker feeder CD34, FTU switches F0001/F0002 (feeder line), CB CD34 and FTU F0003 (CHANGEINFO).
DELETE FROM castinfo_feed WHERE nickname = 'CD34';
INSERT INTO castinfo_feed VALUES ('CD34', 'CD34 饋線');
DELETE FROM castinfo_ftu WHERE coordinate IN ('F0001', 'F0002', 'F0003');
INSERT INTO castinfo_ftu (coordinate, tpclid, switchno) VALUES ('F0001', 'F0001', 'AB'), ('F0002', 'F0002', 'AB'), ('F0003', 'F0003', 'AB');
DELETE FROM ftulist WHERE tpclid = 'F0003';
INSERT INTO ftulist VALUES ('F0003', 'S01', 'EF56', '');
DELETE FROM fcbi WHERE nickname = 'CD34';
INSERT INTO fcbi VALUES ('CD34', '7101', '7102', '7103');
DELETE FROM fcbv WHERE nickname = 'CD34';
INSERT INTO fcbv VALUES ('CD34', '7104');
DELETE FROM configai WHERE unikey BETWEEN 7000 AND 7999;
DELETE FROM realai WHERE unikey BETWEEN 7000 AND 7999;
DELETE FROM ai_record WHERE unikey BETWEEN 7000 AND 7999;
INSERT INTO configai (unikey, equipname, pointname) VALUES (7001, 'CD34 饋線', '實功率(千瓦)'),
  (7011, 'F0001', '左側幹線電壓(Va1)'), (7012, 'F0001', '左側幹線電壓(Vb1)'), (7013, 'F0001', '左側幹線電壓(Vc1)'),
  (7014, 'F0001', 'A相電流'), (7015, 'F0001', 'B相電流'), (7016, 'F0001', 'C相電流'),
  (7021, 'F0002', '左側幹線電壓(Va1)'), (7022, 'F0002', '左側幹線電壓(Vb1)'), (7023, 'F0002', '左側幹線電壓(Vc1)'),
  (7024, 'F0002', 'A相電流'), (7025, 'F0002', 'B相電流'), (7026, 'F0002', 'C相電流'),
  (7031, 'F0003', '左側幹線電壓(Va1)'), (7032, 'F0003', '左側幹線電壓(Vb1)'), (7033, 'F0003', '左側幹線電壓(Vc1)'),
  (7034, 'F0003', 'A相電流'), (7035, 'F0003', 'B相電流'), (7036, 'F0003', 'C相電流');
INSERT INTO realai (unikey, datavalue) SELECT unikey, 1 FROM configai WHERE unikey BETWEEN 7000 AND 7999;
INSERT INTO ai_record VALUES (7001, now() - interval '1 hour', 150), (7001, now(), 120),
  (7011, now(), 10), (7012, now(), 10), (7013, now(), 10), (7014, now(), 3), (7015, now(), 3), (7016, now(), 3),
  (7021, now(), 10), (7022, now(), 10), (7023, now(), 10), (7024, now(), 1), (7025, now(), 1), (7026, now(), 1),
  (7031, now(), 10), (7032, now(), 10), (7033, now(), 10), (7034, now() - interval '1 hour', 2), (7034, now(), 0),
  (7035, now(), 2), (7036, now(), 2),
  (7101, now(), 10), (7102, now(), 20), (7103, now(), 30), (7104, now() - interval '1 hour', 2), (7104, now(), 0);
-- Accounts of the permission checks: a group without rights, a disabled account (password x).
DELETE FROM userlist WHERE user_id IN ('rc_none', 'rc_off', 'rc_gone');
DELETE FROM grouplist WHERE group_name = 'rc_norights';
INSERT INTO grouplist (group_name, create_time, update_time) VALUES ('rc_norights', now(), now());
INSERT INTO userlist (user_id, user_pwd, user_name, group_id, user_status, create_time, update_time)
  SELECT u, 'LXEWQrcmsEQBYnyp+6wy9chTD7GQPMTbAiWHF5IaSIE=', u, (SELECT group_id FROM grouplist WHERE group_name = 'rc_norights'), s, now(), now()
  FROM (VALUES ('rc_none', 1), ('rc_off', 0), ('rc_gone', 1)) AS v(u, s);
