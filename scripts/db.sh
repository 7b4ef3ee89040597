#!/usr/bin/env bash
# The database: PostgreSQL (Debian's package) behind the SQL Server stand-in (stubs/sqlserver) on 127.0.0.1:1433.
# "scripts/db.sh" installs and starts PostgreSQL, builds and starts the stand-in, which recreates the database
# from db/schema.sql and db/seed.sql, and waits until it answers. "scripts/db.sh stop" stops the stand-in.
# Run as root. Log: $LOGDIR/sqlserver.log (LOGDIR defaults to /tmp/zaltator).
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
logdir="${LOGDIR:-/tmp/zaltator}"
pidfile="$logdir/sqlserver.pid"
mkdir -p "$logdir"

stop() {
  if [ -f "$pidfile" ]; then
    pid="$(cat "$pidfile")"
    kill "$pid" 2>/dev/null || true
    for _ in $(seq 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
    rm -f "$pidfile"
  fi
}
answers() { (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; }

if [ "${1:-}" = stop ]; then stop; exit 0; fi

# PostgreSQL, its cluster, and the app's role and database.
if [ -z "$(ls /usr/lib/postgresql 2>/dev/null)" ]; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q postgresql
fi
ver="$(ls /usr/lib/postgresql | sort -n | tail -1)"
pg_lsclusters -h | grep -q "^$ver *main " || pg_createcluster "$ver" main
pg_lsclusters -h | grep -q "^$ver *main .*online" || pg_ctlcluster "$ver" main start
until pg_isready -q -h 127.0.0.1; do sleep 1; done
psql_pg() { runuser -u postgres -- psql -qtA "$@"; }
[ "$(psql_pg -c "SELECT 1 FROM pg_roles WHERE rolname = 'zaltator'")" = 1 ] ||
  psql_pg -c "CREATE ROLE zaltator LOGIN PASSWORD 'zaltator'"
[ "$(psql_pg -c "SELECT 1 FROM pg_database WHERE datname = 'zaltator'")" = 1 ] ||
  runuser -u postgres -- createdb -O zaltator zaltator

# The stand-in: built, started in the background, loading the schema and seed before it listens.
dotnet build "$root/stubs/sqlserver/SqlServerStandIn.csproj" -c Release -v q -nologo
stop
if answers; then echo "db.sh: 127.0.0.1:1433 is taken by another process" >&2; exit 1; fi
nohup dotnet "$root/stubs/sqlserver/bin/Release/net10.0/SqlServerStandIn.dll" \
  --load "$root/db/schema.sql" "$root/db/seed.sql" > "$logdir/sqlserver.log" 2>&1 &
echo $! > "$pidfile"
for _ in $(seq 120); do
  if answers; then echo "db.sh: SQL Server stand-in ready on 127.0.0.1:1433 (log $logdir/sqlserver.log)"; exit 0; fi
  if ! kill -0 "$(cat "$pidfile")" 2>/dev/null; then cat "$logdir/sqlserver.log" >&2; rm -f "$pidfile"; exit 1; fi
  sleep 1
done
echo "db.sh: the stand-in did not answer in time" >&2
cat "$logdir/sqlserver.log" >&2
exit 1
