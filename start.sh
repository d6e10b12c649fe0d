#!/usr/bin/env bash
# Builds DynamicHeadings and serves src/DynamicHeadings at http://127.0.0.1:8080/ on
# Mono's ASP.NET: fastcgi-mono-server4 behind nginx (nginx.conf). Runs in the foreground;
# stopping it stops both. Each argument /path:FOLDER serves one more application.
set -e
cd "$(dirname "$0")"
dotnet build src/DynamicHeadings --nologo -v q
mkdir -p .run
applications=/:$PWD/src/DynamicHeadings
for application in "$@"; do
    applications=$applications,$application
done
trap exit INT TERM
trap 'kill $(jobs -p) 2>/dev/null' EXIT
fastcgi-mono-server4 --applications="$applications" --socket=tcp:127.0.0.1:9080 &
nginx -p "$PWD/" -e stderr -c nginx.conf &
wait -n
