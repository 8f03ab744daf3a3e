#!/usr/bin/env bash
# Creates the PostgreSQL and MariaDB databases of Web.config from db/*.sql when they are missing.
set -e
cd "$(dirname "$0")"
pg() { su postgres -c "psql -v ON_ERROR_STOP=1 -qtA $*"; }
if [ -z "$(pg "-c \"select 1 from pg_roles where rolname='dalbera'\"")" ]; then
  pg "-c \"create role dalbera login superuser password 'dalbera'\""
fi
if [ -z "$(pg "-c \"select 1 from pg_database where datname='sadms'\"")" ]; then
  pg "-c \"create database sadms owner dalbera\""
  PGPASSWORD=dalbera psql -v ON_ERROR_STOP=1 -q -h 127.0.0.1 -U dalbera -d sadms -f postgres.sql
fi
if [ -z "$(mysql -N -e "show databases like 'ftucf'")" ]; then
  mysql < mariadb.sql
  mysql -e "create user if not exists 'dalbera'@'127.0.0.1' identified by 'dalbera'; create user if not exists 'dalbera'@'localhost' identified by 'dalbera';
    grant all on ftucf.* to 'dalbera'@'127.0.0.1'; grant all on fturl.* to 'dalbera'@'127.0.0.1';
    grant all on ftucf.* to 'dalbera'@'localhost'; grant all on fturl.* to 'dalbera'@'localhost';"
fi
