#!/usr/bin/env bash
# Builds everything and runs the tests; the tests start the stand-in server themselves.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/postgres.sh
log=$(mktemp)
status=0
dotnet test tests/Com.Brimedor.Tests --logger "console;verbosity=normal" 2>&1 | tee "$log" || status=$?
# The summary line as 'N passed, N failed'.
passed=$(grep -Eo '^ +Passed: +[0-9]+' "$log" | grep -Eo '[0-9]+' | tail -1 || true)
failed=$(grep -Eo '^ +Failed: +[0-9]+' "$log" | grep -Eo '[0-9]+' | tail -1 || true)
echo "${passed:-0} passed, ${failed:-0} failed"
exit $status
