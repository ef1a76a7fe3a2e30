#!/usr/bin/env bash
# Builds the solution and runs its tests against MariaDB. Run as root from anywhere:
#   bash tests/run.sh
# Installs Mono and MariaDB when missing, starts MariaDB, recreates the test databases
# (one central, one B3 agency, one B5 agency) from src/Sql with their logins, then runs dotnet test.
set -euo pipefail
cd "$(dirname "$0")/.."
export PATH="$PATH:/usr/sbin:/sbin"

if ! command -v mono >/dev/null || ! command -v mariadbd >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel mariadb-server
fi

if ! mariadb-admin ping >/dev/null 2>&1; then
    service mariadb start >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
    for i in $(seq 60); do
        mariadb-admin ping >/dev/null 2>&1 && break
        sleep 1
    done
fi
mariadb-admin ping

# The one password of every login; the tests' DB_PASSWD is it, encrypted with GVar.CRYPT_KEY.
PW='elvonix-test-pw'

mariadb <<SQL
DROP DATABASE IF EXISTS elvonix_test;
DROP DATABASE IF EXISTS agency_b3_test;
DROP DATABASE IF EXISTS agency_b5_test;
CREATE DATABASE elvonix_test CHARACTER SET utf8mb4;
CREATE DATABASE agency_b3_test CHARACTER SET utf8mb4;
CREATE DATABASE agency_b5_test CHARACTER SET utf8mb4;
CREATE OR REPLACE USER 'elvonix_test'@'%' IDENTIFIED BY '$PW';
CREATE OR REPLACE USER 'b3test_gr'@'%' IDENTIFIED BY '$PW';
CREATE OR REPLACE USER 'b5test_gr'@'%' IDENTIFIED BY '$PW';
GRANT ALL ON elvonix_test.* TO 'elvonix_test'@'%';
GRANT ALL ON agency_b3_test.* TO 'b3test_gr'@'%';
GRANT ALL ON agency_b5_test.* TO 'b5test_gr'@'%';
SQL
mariadb elvonix_test < src/Sql/B3.sql
mariadb elvonix_test < src/Sql/Central.sql
mariadb agency_b3_test < src/Sql/B3.sql
mariadb agency_b5_test < src/Sql/B5.sql

export MONO_IOMAP=all
dotnet test ELVONIX.sln
