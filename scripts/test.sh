#!/usr/bin/env bash
# Builds everything and runs the tests; the tests start the stand-in server themselves.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/postgres.sh
dotnet test tests/Com.Brimedor.Tests --logger "console;verbosity=normal"
