#!/usr/bin/env bash
# Serves the site through start.sh, which builds it, with the test applications of
# tests/DynamicHeadings.Tests/Sites beside it, runs the tests and stops the site.
set -e
cd "$(dirname "$0")"
sites=$PWD/tests/DynamicHeadings.Tests/Sites
./start.sh "/faulty:$sites/faulty" "/nofont:$sites/nofont" &
trap 'kill $!' EXIT
for i in $(seq 60); do
    curl -sf -o /dev/null http://127.0.0.1:8080/dynamicheadings/checkconfig.aspx && break
    sleep 1
done
# the test applications load the DLL that start.sh built on their first request
for site in faulty nofont; do
    mkdir -p "$sites/$site/bin"
    cp src/DynamicHeadings/bin/DynamicHeadings.dll "$sites/$site/bin/"
done
dotnet test tests/DynamicHeadings.Tests
