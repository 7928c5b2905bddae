#!/usr/bin/env bash
# Starts the web service ws_sys: PostgreSQL with the mainsub database (db.sh), the build, then
# fastcgi-mono-server4 with this folder as the web application behind nginx, both on 127.0.0.1.
# The service answers at http://127.0.0.1:8080/ws_sys.asmx; ./start.sh stop stops both.
set -e
cd "$(dirname "$0")"
mkdir -p run
[ -f run/nginx.pid ] && nginx -p "$PWD/" -c host/nginx.conf -s stop 2> /dev/null || true
[ -f run/fastcgi.pid ] && kill "$(cat run/fastcgi.pid)" 2> /dev/null || true
rm -f run/*.pid
[ "$1" = stop ] && exit 0
./db.sh
dotnet build -v q -nologo quasarel.csproj
nohup fastcgi-mono-server4 /applications=/:"$PWD" /socket=tcp:127.0.0.1:9000 > run/fastcgi.log 2>&1 &
echo $! > run/fastcgi.pid
nginx -p "$PWD/" -c host/nginx.conf
echo "ws_sys: http://127.0.0.1:8080/ws_sys.asmx"
