#!/usr/bin/env bash
# Builds VueWebApi and starts all it needs on 127.0.0.1: PostgreSQL (5432), Redis (6379),
# the SQL Server stand-in (1433), fastcgi-mono-server4 (9000) and nginx (8080).
# Usage: bash host/start.sh [--fresh]   (--fresh: an empty database, made anew from db/schema.sql)
# HTTP_PORT, FCGI_PORT, SQL_PORT, REDIS_PORT and DB_NAME move a second copy elsewhere; its
# src/Web.config must then name the same SQL, Redis and FileIP ports.
set -e
cd "$(dirname "$0")/.."
ROOT=$PWD
HTTP_PORT=${HTTP_PORT:-8080} FCGI_PORT=${FCGI_PORT:-9000} SQL_PORT=${SQL_PORT:-1433}
REDIS_PORT=${REDIS_PORT:-6379} DB_NAME=${DB_NAME:-vuewebapi}
FRESH=""
[ "${1:-}" = "--fresh" ] && FRESH="--fresh"
LOGS=/tmp/vuewebapi-$HTTP_PORT
mkdir -p $LOGS

dotnet build src/VueWebApi.csproj -nologo -v q
if [ -f stubs/SqlServer/SqlServerStandIn.csproj ]; then
  dotnet build stubs/SqlServer/SqlServerStandIn.csproj -nologo -v q -o stubs/SqlServer/bin
fi

# PostgreSQL: Debian's cluster, password login for the stand-in
if ! pg_lsclusters -h | grep -q .; then pg_createcluster 15 main; fi
read -r PGVER PGNAME _ < <(pg_lsclusters -h | head -1)
pg_ctlcluster "$PGVER" "$PGNAME" start 2>/dev/null || true
for i in $(seq 30); do pg_isready -q -h 127.0.0.1 && break; sleep 1; done
su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres'\"" >/dev/null

# Redis
redis-cli -p $REDIS_PORT ping >/dev/null 2>&1 || redis-server --daemonize yes --bind 127.0.0.1 --port $REDIS_PORT --save "" --dir $LOGS --logfile $LOGS/redis.log
for i in $(seq 50); do redis-cli -p $REDIS_PORT ping >/dev/null 2>&1 && break; sleep 0.2; done
[ -n "$FRESH" ] && redis-cli -p $REDIS_PORT flushall >/dev/null

# SQL Server stand-in
if [ -f stubs/SqlServer/bin/SqlServerStandIn.dll ]; then
  pkill -f "SqlServerStandIn.dll --port $SQL_PORT " 2>/dev/null || true
  nohup dotnet stubs/SqlServer/bin/SqlServerStandIn.dll --port $SQL_PORT --database $DB_NAME --schema stubs/Erp/erp.sql --schema db/schema.sql $FRESH > $LOGS/sqlserver.log 2>&1 &
  for i in $(seq 60); do grep -q "listening" $LOGS/sqlserver.log && break; sleep 1; done
  grep -q "listening" $LOGS/sqlserver.log || { cat $LOGS/sqlserver.log; exit 1; }
fi

# the program: fastcgi-mono-server4 behind nginx
pkill -f "fastcgi-mono-server4.exe /applications=/:$ROOT/src/ " 2>/dev/null || true
[ -f $LOGS/nginx.pid ] && nginx -p "$ROOT/" -c $LOGS/nginx.conf -s stop 2>/dev/null || true
sleep 1
sed "s/8080/$HTTP_PORT/; s/9000/$FCGI_PORT/; s#/tmp/vuewebapi-nginx#$LOGS/nginx#" host/nginx.conf > $LOGS/nginx.conf
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$ROOT/src/" /socket=tcp:127.0.0.1:$FCGI_PORT > $LOGS/fastcgi.log 2>&1 &
nginx -p "$ROOT/" -c $LOGS/nginx.conf
for i in $(seq 120); do
  curl -sf -m 60 -o /dev/null "http://127.0.0.1:$HTTP_PORT/api/Message/OAuth?code=up&state=0" && break
  sleep 1
done
echo "VueWebApi answers on http://127.0.0.1:$HTTP_PORT"
