#!/usr/bin/env bash
# Builds, serves the site through start.sh with the test applications of
# tests/DynamicHeadings.Tests/Sites beside it, runs the tests and stops the site.
set -e
cd "$(dirname "$0")"
sites=$PWD/tests/DynamicHeadings.Tests/Sites
dotnet build src/DynamicHeadings --nologo -v q
for site in faulty nofont; do
    mkdir -p "$sites/$site/bin"
    cp src/DynamicHeadings/bin/DynamicHeadings.dll "$sites/$site/bin/"
done
./start.sh "/faulty:$sites/faulty" "/nofont:$sites/nofont" &
trap 'kill $!' EXIT
for i in $(seq 60); do
    curl -sf -o /dev/null http://127.0.0.1:8080/dynamicheadings/checkconfig.aspx && break
    sleep 1
done
dotnet test tests/DynamicHeadings.Tests
