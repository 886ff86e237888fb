#!/usr/bin/env bash
# 启动替身主机（可重复执行）：PostgreSQL 15 + SQL Server 替身（TDS，127.0.0.1:1433），CUPS 与标签打印机队列 LabelPrinter。
set -eu
here=$(cd "$(dirname "$0")" && pwd)
root=$(dirname "$here")
config="$root/src/Gy_BarcodePrint/Config/SQLAPI.config"
key() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" "$config"; }
db=$(key sDataBase); user=$(key sUser); password=$(key sPassword)

pg_ctlcluster 15 main start 2>/dev/null || true
until su postgres -c "pg_isready -q"; do sleep 1; done
psql_su() { su postgres -c "psql -v ON_ERROR_STOP=1 -qAt $*"; }
[ -n "$(psql_su "-c \"SELECT 1 FROM pg_roles WHERE rolname = '$user'\"")" ] ||
  psql_su "-c \"CREATE ROLE $user LOGIN PASSWORD '$password'\""
[ -n "$(psql_su "-c \"SELECT 1 FROM pg_database WHERE datname = '$db'\"")" ] ||
  psql_su "-c \"CREATE DATABASE $db OWNER $user\""
export PGPASSWORD=$password
psql -h 127.0.0.1 -U "$user" -d "$db" -v ON_ERROR_STOP=1 -q -f "$here/sqlserver/compat.sql"
[ "$(psql -h 127.0.0.1 -U "$user" -d "$db" -qAt -c "SELECT to_regclass('gy_barcodebill_split') IS NOT NULL")" = t ] ||
  sed '/^GO$/d' "$root/db/schema.sql" | psql -h 127.0.0.1 -U "$user" -d "$db" -v ON_ERROR_STOP=1 -q

if ! (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; then
  dotnet build "$here/sqlserver/SqlServerStandIn.csproj" -o "$here/sqlserver/bin/out" -v q -nologo
  nohup dotnet "$here/sqlserver/bin/out/SqlServerStandIn.dll" 127.0.0.1 1433 > /tmp/sqlserver-stand-in.log 2>&1 &
  for i in $(seq 60); do (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null && break; sleep 1; done
fi

pgrep -x cupsd > /dev/null || cupsd
until lpstat -r 2>/dev/null | grep -q "is running"; do sleep 1; done
lpstat -p LabelPrinter > /dev/null 2>&1 ||
  lpadmin -p LabelPrinter -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_noopt.ppd
