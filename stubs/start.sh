#!/usr/bin/env bash
# Starts the stand-ins for the hosts this machine lacks, runs a command, stops them again.
#   bash stubs/start.sh CMD ARGS...      exits with CMD's status
# - PostgreSQL 15 (Debian), a cluster of its own on 127.0.0.1:$PGSTUB_PORT (55432), superuser postgres, trust auth;
#   databases Api (db/*.sql), BestPractice (stubs/BestPractice/*.sql), MedicalDirector (stubs/MedicalDirector/*.sql),
#   each with the operators = and <> between boolean and integer (EF writes [Active] = 1) and integer -> boolean as an
#   assignment cast (T-SQL writes 1/0 into bit columns).
# - The SQL Server stand-in (stubs/SqlServer) on 127.0.0.1:$SQLSTUB_PORT (14330); SQLSTUB_LOG=1 logs its requests
#   to its log file, which is printed if the command fails.
# - Azurite (blob, queue, table on 127.0.0.1) when npm's azurite is installed.
# If a stack started by this script is still running (its stand-in port answers), CMD runs against it unchanged.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
export PGSTUB_PORT=${PGSTUB_PORT:-55432} SQLSTUB_PORT=${SQLSTUB_PORT:-14330}
STATE=/tmp/lanratec-stack-$SQLSTUB_PORT      # pids and logs of this stack
PGDIR=/tmp/lanratec-pg-$PGSTUB_PORT          # the cluster (owned by postgres)
AZDIR=/tmp/lanratec-azurite-$SQLSTUB_PORT
PGBIN=/usr/lib/postgresql/15/bin
[ $# -gt 0 ] || { echo "usage: bash stubs/start.sh CMD ARGS..." >&2; exit 2; }

answers() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
alive() { [ -f "$1" ] && kill -0 "$(cat "$1")" 2>/dev/null; }
if [ "$(id -u)" = 0 ]; then AS_PG=(runuser -u postgres --); else AS_PG=(); fi
pg() { local tool=$1; shift; "${AS_PG[@]}" "$PGBIN/$tool" "$@"; }

if alive "$STATE/owner" && answers "$SQLSTUB_PORT"; then
    echo "start.sh: reusing the running stack (pid $(cat "$STATE/owner"))" >&2
    exec "$@"
fi

stop() {
    for name in stub azurite; do
        if alive "$STATE/$name.pid"; then kill "$(cat "$STATE/$name.pid")" 2>/dev/null || true; fi
    done
    if [ -f "$PGDIR/data/postmaster.pid" ]; then pg pg_ctl -D "$PGDIR/data" -m immediate -w stop >/dev/null 2>&1 || true; fi
    rm -rf "$PGDIR" "$AZDIR"
    rm -f "$STATE"/*.pid "$STATE/owner"
}
stop   # leftovers of a run that was killed
mkdir -p "$STATE"
echo $$ > "$STATE/owner"
trap 'rc=$?; stop; exit $rc' EXIT
trap 'exit 143' TERM INT   # while starting up

# The stand-in is built first, so a build error stops the run before anything starts.
flock /tmp/lanratec-stub-build.lock dotnet build "$ROOT/stubs/SqlServer/SqlServer.csproj" -c Release -nologo -v q \
    -clp:ErrorsOnly >"$STATE/build.log" 2>&1 || { cat "$STATE/build.log" >&2; exit 1; }

# PostgreSQL refuses to run as root: the cluster belongs to postgres.
mkdir -p "$PGDIR"
chown postgres: "$PGDIR" 2>/dev/null || true
pg initdb -D "$PGDIR/data" -U postgres -A trust -E UTF8 --locale=C.UTF-8 --locale-provider=icu --icu-locale=en-US \
    --no-sync >"$STATE/initdb.log" 2>&1 || { cat "$STATE/initdb.log" >&2; exit 1; }
pg pg_ctl -D "$PGDIR/data" -l "$PGDIR/server.log" -w -t 60 \
    -o "-p $PGSTUB_PORT -k $PGDIR -c listen_addresses=127.0.0.1 -c fsync=off -c synchronous_commit=off -c full_page_writes=off" \
    start >/dev/null || { cat "$PGDIR/server.log" >&2; exit 1; }

psql_() { PGOPTIONS='-c client_min_messages=warning' psql -X -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$PGSTUB_PORT" -U postgres "$@"; }
load() {   # load DATABASE FOLDER: create it, add the boolean/integer operators and let integers be stored in boolean
           # columns (SET [IsDeleted] = 1), then run FOLDER/*.sql in file-name order
    psql_ -d postgres -c "CREATE DATABASE \"$1\""
    psql_ -d "$1" <<'SQL'
CREATE FUNCTION public.bool_eq_int(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1::int = $2';
CREATE FUNCTION public.bool_ne_int(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1::int <> $2';
CREATE FUNCTION public.int_eq_bool(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 = $2::int';
CREATE FUNCTION public.int_ne_bool(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 <> $2::int';
CREATE OPERATOR public.= (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = public.bool_eq_int, COMMUTATOR = =, NEGATOR = <>);
CREATE OPERATOR public.<> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = public.bool_ne_int, COMMUTATOR = <>, NEGATOR = =);
CREATE OPERATOR public.= (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = public.int_eq_bool, COMMUTATOR = =, NEGATOR = <>);
CREATE OPERATOR public.<> (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = public.int_ne_bool, COMMUTATOR = <>, NEGATOR = =);
UPDATE pg_catalog.pg_cast SET castcontext = 'a' WHERE castsource = 'integer'::regtype AND casttarget = 'boolean'::regtype;
SQL
    local f
    for f in $(LC_ALL=C ls "$2"/*.sql 2>/dev/null); do
        psql_ -d "$1" -f "$f" >/dev/null || { echo "start.sh: loading $f into $1 failed" >&2; exit 1; }
    done
}
load Api "$ROOT/db"
load BestPractice "$ROOT/stubs/BestPractice"
load MedicalDirector "$ROOT/stubs/MedicalDirector"

dotnet "$ROOT/stubs/SqlServer/bin/Release/net10.0/SqlServer.dll" >"$STATE/stub.log" 2>&1 &
echo $! > "$STATE/stub.pid"
for _ in $(seq 300); do answers "$SQLSTUB_PORT" && break; alive "$STATE/stub.pid" || break; sleep 0.1; done
answers "$SQLSTUB_PORT" || { echo "start.sh: the SQL Server stand-in did not start" >&2; cat "$STATE/stub.log" >&2; exit 1; }

AZURITE=$(command -v azurite || true)
if [ -n "$AZURITE" ] && ! answers 10000; then
    mkdir -p "$AZDIR"
    node "$(readlink -f "$AZURITE")" --silent --disableTelemetry --location "$AZDIR" \
        --blobHost 127.0.0.1 --queueHost 127.0.0.1 --tableHost 127.0.0.1 >"$STATE/azurite.log" 2>&1 &
    echo $! > "$STATE/azurite.pid"
    for _ in $(seq 100); do answers 10000 && answers 10001 && break; sleep 0.1; done
fi

# CMD runs in the background so that a TERM/INT to this script stops it and the stand-ins at once.
if { true <&0; } 2>/dev/null; then "$@" <&0 & else "$@" </dev/null & fi
CMD_PID=$!
trap 'kill -TERM $CMD_PID 2>/dev/null; wait $CMD_PID; exit 143' TERM INT
set +e
wait $CMD_PID
rc=$?
if [ $rc -ne 0 ] && [ "${SQLSTUB_LOG:-}" = 1 ]; then tail -n 200 "$STATE/stub.log" >&2; fi
exit $rc
