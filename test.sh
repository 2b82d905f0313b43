#!/usr/bin/env bash
# Builds, starts everything through run.sh, waits until the service answers, runs the tests and stops run.sh.
set -u
cd "$(dirname "$0")"
mkdir -p .run
dotnet build tests -v q -nologo || exit 1
./run.sh > .run/run.log 2>&1 &
run=$!
trap 'kill $run 2>/dev/null; wait $run' EXIT
for i in $(seq 90); do
    curl -sf -o /dev/null http://127.0.0.1:8080/service/ws_mobile.asmx && break
    kill -0 $run 2>/dev/null || { cat .run/run.log; exit 1; }
    sleep 2
done
dotnet test tests --no-build
