#!/usr/bin/env bash
# Builds every project of Platform.slnx and runs all tests. Starts the local PostgreSQL that the
# platform's database tests use, if it is installed and not running.
set -euo pipefail
cd "$(dirname "$0")"
if command -v pg_lsclusters >/dev/null 2>&1; then
  version=$(pg_lsclusters -h | awk 'NR==1{print $1}')
  if [ -n "$version" ] && ! pg_lsclusters -h | grep -q online; then
    pg_ctlcluster "$version" main start
  fi
fi
dotnet build Platform.slnx
dotnet test Platform.slnx --no-build
