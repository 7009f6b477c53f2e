#!/usr/bin/env bash
# Stand-in server: MariaDB on 127.0.0.1:3306 with sql_mode=ORACLE, standing in for both SQL Server and Oracle.
# Installs Debian's mariadb-server when mariadbd is missing, starts it in the background and creates the database dbmanager.
# Run again while the server is up, it does nothing.
set -euo pipefail
ping() { mariadb-admin --protocol=tcp -h 127.0.0.1 -P 3306 -u root ping >/dev/null 2>&1; }
if command -v mariadb-admin >/dev/null && ping; then exit 0; fi
if ! command -v mariadbd >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
data="${TMPDIR:-/tmp}/dbmanager-mariadb"
if [ ! -d "$data/mysql" ]; then
  mkdir -p "$data"
  mariadb-install-db --user=root --datadir="$data" --auth-root-authentication-method=normal >"$data.install.log" 2>&1
fi
nohup mariadbd --no-defaults --user=root --datadir="$data" --socket="$data/mariadbd.sock" --pid-file="$data/mariadbd.pid" \
  --bind-address=127.0.0.1 --port=3306 --sql-mode=ORACLE --character-set-server=utf8mb4 >"$data.log" 2>&1 &
for _ in $(seq 60); do ping && break; sleep 1; done
ping || { cat "$data.log"; exit 1; }
mariadb --protocol=tcp -h 127.0.0.1 -P 3306 -u root -e "CREATE DATABASE IF NOT EXISTS dbmanager"
