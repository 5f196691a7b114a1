#!/usr/bin/env bash
# Builds everything, starts the program on a fresh database, runs the tests, stops what it started.
cd "$(dirname "$0")/.."
bash host/start.sh --fresh || { bash host/stop.sh --all; exit 1; }
dotnet test tests/VueWebApi.Tests -nologo
rc=$?
bash host/stop.sh --all
exit $rc
