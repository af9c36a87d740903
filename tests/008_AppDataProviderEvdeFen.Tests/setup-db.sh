#!/bin/sh
# PostgreSQL for the 008 cache-store tests: installs the server if missing, initialises a cluster in
# $EVDEFEN_PGDATA, starts it on 127.0.0.1:$EVDEFEN_PGPORT (no systemd) and creates the test role and database.
# The tests read EVDEFEN_PG (a connection string); without a server they are reported inconclusive.
set -e
PORT=${EVDEFEN_PGPORT:-54329}
DATA=${EVDEFEN_PGDATA:-/tmp/evdefen-pg}
if ! ls /usr/lib/postgresql/*/bin/pg_ctl >/dev/null 2>&1; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
BIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
RUN="runuser -u postgres --"
[ "$(id -u)" = 0 ] || RUN=""
if [ ! -f "$DATA/PG_VERSION" ]; then
  mkdir -p "$DATA"; [ -z "$RUN" ] || chown postgres "$DATA"
  $RUN "$BIN/initdb" -D "$DATA" -A trust -U postgres >/dev/null
fi
if ! $RUN "$BIN/pg_ctl" -D "$DATA" status >/dev/null 2>&1; then
  $RUN "$BIN/pg_ctl" -D "$DATA" -l "$DATA/server.log" -w \
    -o "-c listen_addresses=127.0.0.1 -p $PORT -k $DATA" start >/dev/null
fi
PSQL="$RUN $BIN/psql -h 127.0.0.1 -p $PORT -U postgres -d postgres -tAq"
$PSQL -c "SELECT 1 FROM pg_roles WHERE rolname='evdefen'" | grep -q 1 || $PSQL -c "CREATE ROLE evdefen LOGIN PASSWORD 'evdefen'"
$PSQL -c "SELECT 1 FROM pg_database WHERE datname='evdefen_cache'" | grep -q 1 || $PSQL -c "CREATE DATABASE evdefen_cache OWNER evdefen"
echo "EVDEFEN_PG='Host=127.0.0.1;Port=$PORT;Username=evdefen;Password=evdefen;Database=evdefen_cache'"
