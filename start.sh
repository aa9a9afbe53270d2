#!/bin/bash
# Builds the service and serves src/ at http://127.0.0.1:8080/Service1.svc with Mono's
# fastcgi-mono-server4 behind nginx, in the foreground; stopping it ends both servers.
set -e
cd "$(dirname "$0")"
dotnet build src -nologo -v q
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
trap 'kill $! 2>/dev/null' EXIT
nginx -c "$PWD/nginx.conf"
