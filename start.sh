#!/usr/bin/env bash
# Installs what the program needs (Debian packages), builds it, starts it on 127.0.0.1 and prints the URL.
set -euo pipefail
cd "$(dirname "$0")"
source ./settings.env
ROOT=$PWD
WEB=$ROOT/002_Insurance/src/Insurance
RUN=$ROOT/.run

need=""
for pair in mono:mono-complete fastcgi-mono-server4:mono-fastcgi-server4 nginx:nginx-light \
            wkhtmltopdf:wkhtmltopdf pg_ctlcluster:postgresql; do
    command -v "${pair%%:*}" >/dev/null || need="$need ${pair#*:}"
done
if [ -n "$need" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi

dotnet build 002_Insurance/Insurance.csproj -nologo -v q
dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q

# Stop what an earlier start left running
mkdir -p "$RUN"
for pidfile in "$RUN"/*.pid; do
    [ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null || true
    rm -f "$pidfile"
done
sleep 1

# PostgreSQL, and the SQL Server stand-in in front of it (it creates the database and runs the schema script)
read -r PG_VERSION PG_CLUSTER _ < <(pg_lsclusters -h | head -1)
pg_ctlcluster "$PG_VERSION" "$PG_CLUSTER" start >/dev/null 2>&1 || true
runuser -u postgres -- psql -q -c "DO \$\$BEGIN IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = '$SQL_USER')
    THEN CREATE ROLE $SQL_USER LOGIN SUPERUSER PASSWORD '$SQL_PASSWORD'; END IF; END\$\$"
if [ "${RESET_DATABASE:-0}" = 1 ]; then
    runuser -u postgres -- psql -q -c "DROP DATABASE IF EXISTS $SQL_DATABASE WITH (FORCE)"
fi
SQL_PORT=$SQL_PORT SQL_SCHEMA=$ROOT/$SQL_SCHEMA nohup dotnet stubs/SqlServer/bin/Debug/SqlServerStandIn.dll \
    >"$RUN/sqlserver.log" 2>&1 &
echo $! >"$RUN/sqlserver.pid"
for _ in $(seq 1 60); do (echo >/dev/tcp/127.0.0.1/$SQL_PORT) 2>/dev/null && break; sleep 0.5; done

# The mail sink: every mail that the program sends is printed to .run/smtp.log
nohup python3 -u -m smtpd -n -c DebuggingServer 127.0.0.1:$SMTP_PORT >"$RUN/smtp.log" 2>&1 &
echo $! >"$RUN/smtp.pid"

# The web root is served at / and, as a site deployed under a virtual path, at /Insurance/ too
nohup fastcgi-mono-server4 /applications=/:"$WEB",/Insurance:"$WEB" /socket=tcp:127.0.0.1:$FASTCGI_PORT \
    >"$RUN/fastcgi.log" 2>&1 &
echo $! >"$RUN/fastcgi.pid"

sed -e "s#@RUN@#$RUN#g" -e "s#@WEB@#$WEB#g" -e "s#@WEB_PORT@#$WEB_PORT#g" \
    -e "s#@FASTCGI_PORT@#$FASTCGI_PORT#g" deploy/nginx.conf >"$RUN/nginx.conf"
nginx -c "$RUN/nginx.conf"

URL=http://127.0.0.1:$WEB_PORT/
for _ in $(seq 1 120); do
    code=$(curl -s -o /dev/null -w '%{http_code}' "$URL" || true)
    case "$code" in 000|502|503|504) sleep 1 ;; *) break ;; esac
done
echo "Insurance is running at $URL"
