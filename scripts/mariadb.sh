#!/usr/bin/env bash
# Starts a private MariaDB on 127.0.0.1:3306 (installing Debian's mariadb-server when missing),
# creates the account that src/appsettings.json names, and (re)creates the server database
# tollserver and the lane and plaza databases lane1, lane2 and plaza1 from src/Sql/.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
data="$root/.mariadb"
sock="$data/mariadb.sock"

if ! command -v mariadbd >/dev/null; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q mariadb-server
fi

if ! mariadb-admin --socket="$sock" -uroot ping >/dev/null 2>&1; then
  if [ ! -d "$data/db" ]; then
    mkdir -p "$data"
    mariadb-install-db --user=root --datadir="$data/db" >/dev/null
  fi
  mariadbd --user=root --datadir="$data/db" --socket="$sock" --pid-file="$data/mariadb.pid" \
    --bind-address=127.0.0.1 --port=3306 --lower-case-table-names=1 --local-infile=1 \
    --log-error="$data/error.log" >/dev/null 2>&1 &
  for _ in $(seq 60); do
    mariadb-admin --socket="$sock" -uroot ping >/dev/null 2>&1 && break
    sleep 1
  done
fi

sql() { mariadb --socket="$sock" -uroot "$@"; }
sql <<'SQL'
CREATE USER IF NOT EXISTS 'rallelor'@'127.0.0.1' IDENTIFIED BY 'rallelor';
CREATE USER IF NOT EXISTS 'rallelor'@'localhost' IDENTIFIED BY 'rallelor';
GRANT ALL PRIVILEGES ON *.* TO 'rallelor'@'127.0.0.1';
GRANT ALL PRIVILEGES ON *.* TO 'rallelor'@'localhost';
SQL
for db in tollserver lane1 lane2 plaza1; do
  sql -e "DROP DATABASE IF EXISTS $db; CREATE DATABASE $db;"
  sql "$db" < "$root/src/Sql/master.sql"
done
sql tollserver < "$root/src/Sql/server.sql"
for db in lane1 lane2 plaza1; do sql "$db" < "$root/src/Sql/local.sql"; done
echo "MariaDB ready on 127.0.0.1:3306"
