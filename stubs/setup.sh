#!/bin/bash
# Prepares this machine (Debian, as root): Mono and Xvfb, PostgreSQL running, and the database rmcst
# (role rm, password rm) created anew with RM's host tables (stubs/rm.sql) and the customization's (004).
set -e
cd "$(dirname "$0")/.."
command -v mono >/dev/null && command -v xvfb-run >/dev/null && command -v xauth >/dev/null && command -v pg_ctlcluster >/dev/null || {
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends mono-complete xvfb xauth postgresql
}
pg_lsclusters -h | grep -q online || pg_ctlcluster "$(pg_lsclusters -h | head -1 | cut -d' ' -f1)" main start
runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 <<'SQL'
DROP DATABASE IF EXISTS rmcst;
DO $$ BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'rm') THEN CREATE ROLE rm LOGIN PASSWORD 'rm'; END IF; END $$;
CREATE DATABASE rmcst OWNER rm;
SQL
cat stubs/rm.sql RMCstBoletoSimples.Server/sql/CstBoletoSimples.sql | PGPASSWORD=rm psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U rm rmcst
