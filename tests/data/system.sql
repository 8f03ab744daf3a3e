-- Test data of the System, Feeder and REST jobs. Password of the accounts: x.
DELETE FROM userlist WHERE user_id LIKE 'sys_%';
DELETE FROM groupright WHERE group_id IN (SELECT group_id FROM grouplist WHERE group_name LIKE 'sys_%');
DELETE FROM grouplist WHERE group_name LIKE 'sys_%';
INSERT INTO grouplist (group_name, create_time, update_time) VALUES ('sys_norights', now(), now());
INSERT INTO userlist (user_id, user_pwd, user_name, group_id, user_status, create_time, update_time)
  SELECT u, 'LXEWQrcmsEQBYnyp+6wy9chTD7GQPMTbAiWHF5IaSIE=', n, (SELECT group_id FROM grouplist WHERE group_name = 'sys_norights'), s, now(), now()
  FROM (VALUES ('sys_none', '無權限者', 1), ('sys_off', '停用者', 0), ('sys_gone', '刪除者', 1)) AS v(u, n, s);
-- FTU S3 'H0001' of feeder 'HF01': DI 300-323, AI 400-414.
DELETE FROM castinfo_ftu WHERE coordinate = 'H0001';
INSERT INTO castinfo_ftu (coordinate, tpclid, feedname, ftutype, begindi, beginai) VALUES ('H0001', 'H0001', 'HF01', 'S3', 300, 400);
DELETE FROM configdi WHERE unikey BETWEEN 300 AND 324;
DELETE FROM realdi WHERE unikey BETWEEN 300 AND 324;
DELETE FROM di_record WHERE unikey BETWEEN 300 AND 324;
INSERT INTO configdi (unikey, sitename, equipname, pointname, statuson, statusoff) VALUES
  (300, '站H', 'H0001', '開關', '投入', '切開'), (301, '站H', 'H0001', '接地', '動作', '復歸'), (324, '站H', 'H0002', '範圍外', '投入', '切開');
INSERT INTO realdi (unikey, datavalue) VALUES (300, 1), (301, 0), (324, 1);
INSERT INTO di_record VALUES (300, '2026-01-01 08:00', 1), (300, '2026-01-02 08:00', 0), (300, '2026-02-01 08:00', 1);
DELETE FROM configai WHERE unikey BETWEEN 400 AND 414;
DELETE FROM realai WHERE unikey BETWEEN 400 AND 414;
DELETE FROM ai_record WHERE unikey BETWEEN 400 AND 414;
INSERT INTO configai (unikey, sitename, equipname, pointname, pointunit) VALUES (400, '站H', 'H0001', 'A相電流', 'A');
INSERT INTO realai (unikey, datavalue) VALUES (400, 42.5);
INSERT INTO ai_record VALUES (400, '2026-01-01 08:00', 40), (400, '2026-01-02 08:00', 41.5);
-- State estimation: two recent rows of feeder SEF1 (one measured, one not) and one old row.
DELETE FROM seresult WHERE feederid = 'SEF1';
INSERT INTO seresult (feederid, coordinate, loopid, se_va, se_vb, se_vc, se_ia, se_ib, se_ic, error_va, errorp_va, errorp_vb, errorp_vc, errorp_ia, errorp_ib, errorp_ic, status, result_time) VALUES
  ('SEF1', 'SE01', 'S01', 11.4004, 11.4, 11.4, 100, 100, 100, NULL, NULL, NULL, NULL, NULL, NULL, NULL, true, now() - interval '1 day'),
  ('SEF1', 'SE02', 'S01', 11.5, 11.5, 11.5, 90, 90, 90, 0.1, 1.5, 1.5, 1.5, 2, 2, 2, true, now() - interval '2 days'),
  ('SEF1', 'SE03', 'S01', 11.6, 11.6, 11.6, 80, 80, 80, NULL, NULL, NULL, NULL, NULL, NULL, NULL, true, now() - interval '30 days');
-- Filter lookups and telemetry filters, alerts, message log.
DELETE FROM filterlookup WHERE filter_logicid IN (801, 802);
INSERT INTO filterlookup VALUES (801, '頻繁變位'), (802, '數值異常');
DELETE FROM filterlist WHERE filter_sname LIKE 'sys-%';
INSERT INTO filterlist (filter_time, filter_key, filter_sname, filter_ename, filter_level, filter_logic, filter_status, filter_coor) VALUES
  ('2026-03-01', 8011, 'sys-f1', '設備甲', '2', 801, true, 'H0001'), ('2026-03-02', 8012, 'sys-f2', '設備乙', '3', 802, true, 'H0001'),
  ('2026-03-03', 8013, 'sys-f3', '設備丙', '2', 801, false, 'H0001');
DELETE FROM alertlist WHERE alert_sname LIKE 'sys-%';
INSERT INTO alertlist (alert_time, alert_key, alert_sname, alert_level, alert_res, alert_status, alert_coor) VALUES
  ('2026-03-01', 8021, 'sys-a1', '2', 1, true, 'H0001'), ('2026-03-02', 8022, 'sys-a2', '3', 2, true, 'H0001'), ('2026-03-03', 8023, 'sys-a3', '2', 1, false, 'H0001');
DELETE FROM msglog WHERE equipname LIKE 'sysmsg%';
INSERT INTO msglog (rectime, unikey, sitename, equipname, pointname, remark) VALUES
  ('2026-04-01 10:00', 300, '站H', 'sysmsg-H0001', '開關', '投入'), ('2026-04-02 10:00', 301, '站H', 'sysmsg-H0001', '接地', '動作'),
  ('2026-04-03 10:00', 302, '站H', 'sysmsg-H0002', '開關', '切開');
-- REST settings and FTU switches.
DELETE FROM transformationsetting WHERE pclass IN ('objectexport', 'treeobjects');
INSERT INTO transformationsetting VALUES ('objectexport', NULL, 'csv', '匯出CSV', true), ('treeobjects', '開關', 'sw1', '負載開關', false),
  ('treeobjects', '開關', 'sw2', '斷路器', true), ('treeobjects', '線路', 'ln1', '架空線', true);
DELETE FROM ftulist WHERE codetxt1 = 'RF01';
INSERT INTO ftulist VALUES ('R0001', 'S01', 'RF01', ''), ('R0002', 'S04', 'RF01', '');
