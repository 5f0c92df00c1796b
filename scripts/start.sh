#!/usr/bin/env bash
# Starts PostgreSQL, the stand-in server (stubs/StandIns) and Brimedor on http://127.0.0.1:5080.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/postgres.sh
dotnet build stubs/StandIns -v q >/dev/null
dotnet build src -v q >/dev/null
dotnet run --no-build --project stubs/StandIns -- --urls http://127.0.0.1:5081 &
trap 'kill %1' EXIT
cd src && dotnet run --no-build --urls http://127.0.0.1:5080
