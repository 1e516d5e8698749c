#!/usr/bin/env bash
# Starts the maintenance page on http://127.0.0.1:8080/PageMaintenance.aspx: PostgreSQL, the database
# (created from db/schema.sql when missing), the QuasaLia libraries, fastcgi-mono-server4 and nginx.
set -e
cd "$(dirname "$0")"
mkdir -p run
pg_ctlcluster 15 main status >/dev/null || pg_ctlcluster 15 main start
if ! runuser -u postgres -- psql -tAc "SELECT 1 FROM pg_database WHERE datname = 'quasalia'" | grep -q 1; then
    runuser -u postgres -- psql -q -c "CREATE ROLE quasalia LOGIN PASSWORD 'quasalia'" -c "CREATE DATABASE quasalia OWNER quasalia"
    PGPASSWORD=quasalia psql -q -h 127.0.0.1 -U quasalia -d quasalia -f db/schema.sql
fi
for lib in QuasaLia.WADAL QuasaLia.WACommon; do dotnet build "lib/$lib" -nologo -v q; done
[ -f run/fastcgi.pid ] && kill "$(cat run/fastcgi.pid)" 2>/dev/null || true
[ -f run/nginx.pid ] && nginx -p "$PWD/" -c host/nginx.conf -s stop 2>/dev/null || true
nohup fastcgi-mono-server4 /applications=/:"$PWD/src/" /socket=tcp:127.0.0.1:9000 >run/fastcgi.log 2>&1 &
echo $! >run/fastcgi.pid
nginx -p "$PWD/" -c host/nginx.conf
# The first request compiles the page.
curl -sf --retry 30 --retry-connrefused --retry-all-errors --retry-delay 2 -o /dev/null http://127.0.0.1:8080/PageMaintenance.aspx
echo "The page is at http://127.0.0.1:8080/PageMaintenance.aspx"
