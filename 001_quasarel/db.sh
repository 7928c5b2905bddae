#!/usr/bin/env bash
# Starts PostgreSQL and, where they are missing, creates the login sys (password as in Web.config)
# and the database mainsub from schema.sql.
set -e
cd "$(dirname "$0")"
as_postgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else sudo -u postgres "$@"; fi; }
read -r version cluster _ < <(pg_lsclusters -h)
as_postgres pg_ctlcluster "$version" "$cluster" status > /dev/null || as_postgres pg_ctlcluster "$version" "$cluster" start
sql() { as_postgres psql -qtA -c "$1"; }
[ "$(sql "SELECT 1 FROM pg_roles WHERE rolname = 'sys'")" = 1 ] || sql "CREATE ROLE sys LOGIN PASSWORD 'sys'"
if [ "$(sql "SELECT 1 FROM pg_database WHERE datname = 'mainsub'")" != 1 ]; then
    sql "CREATE DATABASE mainsub OWNER sys"
    PGPASSWORD=sys psql -q -h 127.0.0.1 -U sys -d mainsub -v ON_ERROR_STOP=1 -f schema.sql
fi
