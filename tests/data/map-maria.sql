-- Test data of the equipment info window and FTU live data: the FTU C1234 (S3: AI 100-114, DI 200-223) with its configured points and live values (none for AI 102).
DELETE FROM ftucf.CastInfo_Ftu WHERE COORDINATE = 'C1234';
INSERT INTO ftucf.CastInfo_Ftu VALUES ('C1234', 'AB12', 'S3', 100, 200);
DELETE FROM ftucf.ConfigAi WHERE UNIKEY BETWEEN 100 AND 114;
INSERT INTO ftucf.ConfigAi VALUES (100, '站A', 'C1234', 'A相電流', 'A'), (101, '站A', 'C1234', 'B相電流', 'A'), (102, '站A', 'C1234', 'C相電流', 'A');
DELETE FROM ftucf.ConfigDi WHERE UNIKEY BETWEEN 200 AND 223;
INSERT INTO ftucf.ConfigDi VALUES (200, '站A', 'C1234', 'CB ON/OFF'), (201, '站A', 'C1234', 'GF');
DELETE FROM fturl.RealAi WHERE UNIKEY BETWEEN 100 AND 114;
INSERT INTO fturl.RealAi VALUES (100, 12.5), (101, NULL);
DELETE FROM fturl.RealDi WHERE UNIKEY BETWEEN 200 AND 223;
INSERT INTO fturl.RealDi VALUES (200, 1), (201, 0);
