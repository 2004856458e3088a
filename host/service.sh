#!/usr/bin/env bash
# Starts or stops ReportService on its host: Debian's nginx in front of Debian's
# mono-fastcgi-server4, both bound to 127.0.0.1. Build first (dotnet build BririNo.slnx).
# usage: service.sh start|stop    PORT (default 18080), FASTCGI_PORT (default 19000), RUN_DIR
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
app=$(cd "$here/../src/ReportService" && pwd)
port=${PORT:-18080}
fastcgi=${FASTCGI_PORT:-19000}
run=${RUN_DIR:-/tmp/reportservice}

case "${1:-}" in
start)
    mkdir -p "$run"
    sed -e "s|@ROOT@|$app|" -e "s|@PORT@|$port|" -e "s|@FASTCGI@|$fastcgi|" -e "s|@RUN@|$run|" "$here/nginx.conf" > "$run/nginx.conf"
    fastcgi-mono-server4 /applications=/:"$app" /socket=tcp:127.0.0.1:"$fastcgi" > "$run/fastcgi.log" 2>&1 &
    echo $! > "$run/fastcgi.pid"
    nginx -c "$run/nginx.conf"
    for _ in $(seq 120); do
        if curl -sf -o /dev/null "http://127.0.0.1:$port/ReportService.asmx?wsdl"; then
            echo "ReportService: http://127.0.0.1:$port/ReportService.asmx"
            exit 0
        fi
        sleep 1
    done
    echo "ReportService did not start; see $run" >&2
    exit 1
    ;;
stop)
    [ -f "$run/nginx.pid" ] && nginx -c "$run/nginx.conf" -s stop || true
    [ -f "$run/fastcgi.pid" ] && kill "$(cat "$run/fastcgi.pid")" 2>/dev/null || true
    rm -f "$run/fastcgi.pid"
    ;;
*)
    echo "usage: $0 start|stop" >&2
    exit 2
    ;;
esac
