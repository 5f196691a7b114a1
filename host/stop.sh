#!/usr/bin/env bash
# Stops what host/start.sh started (PostgreSQL and Redis only with --all).
cd "$(dirname "$0")/.."
[ -f /tmp/vuewebapi-nginx.pid ] && nginx -p "$PWD/" -c host/nginx.conf -s stop 2>/dev/null
pkill -f fastcgi-mono-server4
pkill -f SqlServerStandIn.dll
if [ "${1:-}" = "--all" ]; then
  redis-cli -h 127.0.0.1 shutdown nosave 2>/dev/null
  read -r PGVER PGNAME _ < <(pg_lsclusters -h | head -1)
  pg_ctlcluster "$PGVER" "$PGNAME" stop 2>/dev/null
fi
exit 0
