#!/usr/bin/env bash
# Builds every project of Platform.slnx and runs all tests. Starts the local PostgreSQL that the
# platform's database tests use, if it is installed and not running, with the server's role.
set -euo pipefail
cd "$(dirname "$0")"
if command -v pg_lsclusters >/dev/null 2>&1; then
  version=$(pg_lsclusters -h | awk 'NR==1{print $1}')
  if [ -n "$version" ] && ! pg_lsclusters -h | grep -q online; then
    pg_ctlcluster "$version" main start
  fi
  if ! su postgres -c "psql -tAc \"select 1 from pg_roles where rolname='ralrorel'\"" | grep -q 1; then
    su postgres -c "psql -c \"CREATE ROLE ralrorel LOGIN CREATEDB PASSWORD 'ralrorel'\""
  fi
fi
dotnet build Platform.slnx
dotnet test Platform.slnx --no-build
