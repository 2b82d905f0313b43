#!/usr/bin/env bash
# Starts MariaDB, the SQL Server stand-in, fastcgi-mono-server4 and nginx, and keeps them running until stopped.
# The service is then at http://127.0.0.1:8080/service/ws_mobile.asmx
set -e
cd "$(dirname "$0")"
root=$(pwd)
mkdir -p .run

dotnet build src/WebService/SyroLin -c Release -v q -nologo
dotnet build stubs/SqlServer -c Release -v q -nologo

service mariadb start
mysql <<'SQL'
CREATE DATABASE IF NOT EXISTS device CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'device'@'localhost' IDENTIFIED BY 'device';
GRANT ALL ON device.* TO 'device'@'localhost';
SQL
mysql device < db/device.sql

pids=()
trap 'kill "${pids[@]}" 2>/dev/null; wait; service mariadb stop' EXIT
trap 'exit 0' INT TERM
dotnet stubs/SqlServer/bin/Release/net10.0/SqlServer.dll 1433 &
pids+=($!)
fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:9000 &
pids+=($!)
nginx -p "$root/" -c "$root/nginx.conf" &
pids+=($!)
wait
