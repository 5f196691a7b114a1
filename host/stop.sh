#!/usr/bin/env bash
# Stops what host/start.sh started (Redis and PostgreSQL only with --all); same variables.
cd "$(dirname "$0")/.."
HTTP_PORT=${HTTP_PORT:-8080} SQL_PORT=${SQL_PORT:-1433} REDIS_PORT=${REDIS_PORT:-6379}
LOGS=/tmp/vuewebapi-$HTTP_PORT
[ -f $LOGS/nginx.pid ] && nginx -p "$PWD/" -c $LOGS/nginx.conf -s stop 2>/dev/null
pkill -f "fastcgi-mono-server4.exe /applications=/:$PWD/src/ "
pkill -f "SqlServerStandIn.dll --port $SQL_PORT "
if [ "${1:-}" = "--all" ]; then
  redis-cli -p $REDIS_PORT shutdown nosave 2>/dev/null
  read -r PGVER PGNAME _ < <(pg_lsclusters -h | head -1)
  [ -z "$KEEP_PG" ] && pg_ctlcluster "$PGVER" "$PGNAME" stop 2>/dev/null
fi
exit 0
