#!/usr/bin/env bash
# Starts the machine's PostgreSQL 15 and gives the postgres user the password that
# src/appsettings.json names. Installs PostgreSQL and ffmpeg where they are missing.
set -euo pipefail
missing=()
command -v pg_ctlcluster >/dev/null || missing+=(postgresql)
command -v ffmpeg >/dev/null || missing+=(ffmpeg)
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi
version=$(ls /etc/postgresql | sort -n | tail -1)
# A server killed with the last session leaves lock files whose PID a new process may hold.
pg_isready -q || rm -f /var/run/postgresql/.s.PGSQL.*.lock "/var/lib/postgresql/$version/main/postmaster.pid"
pg_ctlcluster "$version" main start 2>/dev/null || true
for i in $(seq 1 30); do pg_isready -h 127.0.0.1 -q && break; sleep 1; done
su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres'\"" >/dev/null
