#!/usr/bin/env bash
# Starts the server: the local PostgreSQL first (installed when missing) when it is not running, with the role
# that 015_RalroRel/Settings.xml names (LOGIN CREATEDB, made when missing), then the server
# (015_RalroRel) in the foreground. Its boot creates the database and logs to its Logs directory.
set -euo pipefail
cd "$(dirname "$0")"
if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
if command -v pg_lsclusters >/dev/null 2>&1; then
  version=$(pg_lsclusters -h | awk 'NR==1{print $1}')
  if [ -n "$version" ] && ! pg_lsclusters -h | grep -q online; then
    pg_ctlcluster "$version" main start
  fi
  if ! su postgres -c "psql -tAc \"select 1 from pg_roles where rolname='ralrorel'\"" | grep -q 1; then
    su postgres -c "psql -c \"CREATE ROLE ralrorel LOGIN CREATEDB PASSWORD 'ralrorel'\""
  fi
fi
dotnet run --project 015_RalroRel/RalroRel.csproj
