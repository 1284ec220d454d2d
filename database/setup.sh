#!/usr/bin/env bash
# Prepares this machine's MariaDB for PromotionalOffice: starts the server if it is not running,
# (re)creates the management and the company database and the application's login from
# database/settings.env, then loads database/management/*.sql and database/company/*.sql in name order.
# Running it twice leaves the same state.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
set -a; . "$here/settings.env"; set +a

if ! mysqladmin --protocol=socket -uroot status >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld 2>/dev/null || true
    (mysqld_safe --user=mysql >/dev/null 2>&1 &)
    for _ in $(seq 1 60); do
        mysqladmin --protocol=socket -uroot status >/dev/null 2>&1 && break
        sleep 1
    done
fi
mysqladmin --protocol=socket -uroot status >/dev/null

mysql --protocol=socket -uroot <<SQL
DROP DATABASE IF EXISTS \`$PO_MANAGEMENT_DB\`;
DROP DATABASE IF EXISTS \`$PO_COMPANY_DB\`;
CREATE DATABASE \`$PO_MANAGEMENT_DB\` CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE DATABASE \`$PO_COMPANY_DB\` CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS '$PO_DB_USER'@'localhost' IDENTIFIED BY '$PO_DB_PASSWORD';
CREATE USER IF NOT EXISTS '$PO_DB_USER'@'127.0.0.1' IDENTIFIED BY '$PO_DB_PASSWORD';
GRANT ALL PRIVILEGES ON \`$PO_MANAGEMENT_DB\`.* TO '$PO_DB_USER'@'localhost', '$PO_DB_USER'@'127.0.0.1';
GRANT ALL PRIVILEGES ON \`$PO_COMPANY_DB\`.* TO '$PO_DB_USER'@'localhost', '$PO_DB_USER'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL

load() { # database folder
    local f
    for f in "$here/$2"/*.sql; do
        [ -e "$f" ] || continue
        echo "loading $f into $1"
        mysql --protocol=socket -uroot "$1" < "$f"
    done
}
load "$PO_MANAGEMENT_DB" management
load "$PO_COMPANY_DB" company
shopt -s nullglob
for f in "$here"/../tests/*/Data/*.sql; do
    echo "loading $f into $PO_COMPANY_DB"
    mysql --protocol=socket -uroot "$PO_COMPANY_DB" < "$f"
done
echo "database ready: $PO_MANAGEMENT_DB, $PO_COMPANY_DB"
