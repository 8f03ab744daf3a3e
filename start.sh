#!/usr/bin/env bash
# Builds the site, creates the databases when missing and serves it on http://127.0.0.1:8080/
# (fastcgi-mono-server4 behind nginx, in the background). "bash start.sh stop" stops both.
set -e
cd "$(dirname "$0")"
top=$(pwd)
stop() {
  [ -f run/nginx.pid ] && kill -QUIT "$(cat run/nginx.pid)" 2>/dev/null || true
  [ -f run/fastcgi.pid ] && kill "$(cat run/fastcgi.pid)" 2>/dev/null || true
  rm -f run/nginx.pid run/fastcgi.pid
}
if [ "$1" = stop ]; then stop; exit 0; fi
stop
mkdir -p run src/App_Data
dotnet build src/DALBERA.csproj -v q -nologo
bash db/setup.sh
nohup fastcgi-mono-server4 /applications=/:"$top"/src/ /socket=tcp:127.0.0.1:9001 > run/fastcgi.log 2>&1 &
echo $! > run/fastcgi.pid
nginx -p "$top"/ -c conf/nginx.conf
for i in $(seq 1 60); do
  curl -sf -o /dev/null http://127.0.0.1:8080/Home/Index && { echo "serving on http://127.0.0.1:8080/"; exit 0; }
  sleep 1
done
echo "the site did not answer; see run/fastcgi.log"; exit 1
