#!/usr/bin/env bash
# Starts the stand-in gateway: installs MariaDB with apt-get where it is missing, starts it,
# creates db_exteriores from 001_AppCyviRix/db/db_exteriores.sql and starts stubs/DbGateway on
# 127.0.0.1 (port DBGATEWAY_PUERTO, 5080 by default). Run as root.
set -euo pipefail
raiz="$(cd "$(dirname "$0")/../.." && pwd)"
puerto="${DBGATEWAY_PUERTO:-5080}"

if ! command -v mariadbd >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi

if ! mariadb-admin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    (mariadbd-safe >/dev/null 2>&1 &)
    for i in $(seq 1 60); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi

mariadb -e "CREATE DATABASE IF NOT EXISTS db_exteriores;
CREATE USER IF NOT EXISTS 'cyvirix'@'localhost' IDENTIFIED BY 'cyvirix';
CREATE USER IF NOT EXISTS 'cyvirix'@'127.0.0.1' IDENTIFIED BY 'cyvirix';
GRANT ALL ON db_exteriores.* TO 'cyvirix'@'localhost';
GRANT ALL ON db_exteriores.* TO 'cyvirix'@'127.0.0.1';"
mariadb db_exteriores < "$raiz/001_AppCyviRix/db/db_exteriores.sql"

if ! curl -fs "http://127.0.0.1:$puerto/api/getip" >/dev/null 2>&1; then
    dotnet build "$raiz/stubs/DbGateway/DbGateway.csproj" -v q -nologo >/dev/null
    nohup dotnet "$raiz/stubs/DbGateway/bin/Debug/net10.0/DbGateway.dll" --urls "http://127.0.0.1:$puerto" >/tmp/dbgateway.log 2>&1 &
    for i in $(seq 1 60); do curl -fs "http://127.0.0.1:$puerto/api/getip" >/dev/null 2>&1 && break; sleep 1; done
fi
curl -fs "http://127.0.0.1:$puerto/api/getip" >/dev/null
echo "Gateway en http://127.0.0.1:$puerto"
