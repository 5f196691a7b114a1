#!/usr/bin/env bash
# Builds VueWebApi and starts all it needs on 127.0.0.1: PostgreSQL (5432), Redis (6379),
# the SQL Server stand-in (1433), fastcgi-mono-server4 (9000) and nginx (8080).
# Usage: bash host/start.sh [--fresh]   (--fresh: an empty database, made anew from db/schema.sql)
set -e
cd "$(dirname "$0")/.."
ROOT=$PWD
FRESH=""
[ "${1:-}" = "--fresh" ] && FRESH="--fresh"
LOGS=/tmp/vuewebapi
mkdir -p $LOGS

dotnet build src/VueWebApi.csproj -nologo -v q
if [ -d stubs/SqlServer ]; then
  dotnet build stubs/SqlServer/SqlServerStandIn.csproj -nologo -v q -o stubs/SqlServer/bin
fi

# PostgreSQL: Debian's cluster, password login for the stand-in
if ! pg_lsclusters -h | grep -q .; then pg_createcluster 15 main; fi
read -r PGVER PGNAME _ < <(pg_lsclusters -h | head -1)
pg_ctlcluster "$PGVER" "$PGNAME" start 2>/dev/null || true
for i in $(seq 30); do pg_isready -q -h 127.0.0.1 && break; sleep 1; done
su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres'\"" >/dev/null

# Redis
redis-cli -h 127.0.0.1 ping >/dev/null 2>&1 || redis-server --daemonize yes --bind 127.0.0.1 --port 6379 --save "" --logfile $LOGS/redis.log
[ -n "$FRESH" ] && redis-cli -h 127.0.0.1 flushall >/dev/null

# SQL Server stand-in
if [ -f stubs/SqlServer/bin/SqlServerStandIn.dll ]; then
  pkill -f SqlServerStandIn.dll 2>/dev/null || true
  nohup dotnet stubs/SqlServer/bin/SqlServerStandIn.dll --port 1433 --database vuewebapi --schema db/schema.sql $FRESH > $LOGS/sqlserver.log 2>&1 &
  for i in $(seq 60); do grep -q "listening" $LOGS/sqlserver.log && break; sleep 1; done
  grep -q "listening" $LOGS/sqlserver.log || { cat $LOGS/sqlserver.log; exit 1; }
fi

# the program: fastcgi-mono-server4 behind nginx
pkill -f fastcgi-mono-server4 2>/dev/null || true
[ -f /tmp/vuewebapi-nginx.pid ] && nginx -p "$ROOT/" -c host/nginx.conf -s stop 2>/dev/null || true
sleep 1
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$ROOT/src/" /socket=tcp:127.0.0.1:9000 > $LOGS/fastcgi.log 2>&1 &
nginx -p "$ROOT/" -c host/nginx.conf
for i in $(seq 120); do
  curl -s -m 60 -o /dev/null "http://127.0.0.1:8080/api/Message/OAuth?code=up&state=0" && break
  sleep 1
done
echo "VueWebApi answers on http://127.0.0.1:8080"
