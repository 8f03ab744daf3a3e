-- MariaDB schema of the FTU configuration (setting MariaCF) and live values (setting MariaRL).
CREATE DATABASE IF NOT EXISTS ftucf CHARACTER SET utf8mb4;
CREATE DATABASE IF NOT EXISTS fturl CHARACTER SET utf8mb4;
CREATE TABLE ftucf.CastInfo_Ftu (COORDINATE varchar(64) PRIMARY KEY, FEEDNAME varchar(64), FTUTYPE varchar(8), BEGINAI int, BEGINDI int);
CREATE TABLE ftucf.ConfigAi (UNIKEY int PRIMARY KEY, SITENAME varchar(64), EQUIPNAME varchar(64), POINTNAME varchar(64), POINTUNIT varchar(16));
CREATE TABLE ftucf.ConfigDi (UNIKEY int PRIMARY KEY, SITENAME varchar(64), EQUIPNAME varchar(64), POINTNAME varchar(64));
CREATE TABLE fturl.RealAi (UNIKEY int PRIMARY KEY, DATAVALUE double);
CREATE TABLE fturl.RealDi (UNIKEY int PRIMARY KEY, DATAVALUE double);
