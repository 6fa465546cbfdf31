#!/usr/bin/env bash
# scripts/run.sh test     installs what is missing, prepares MariaDB, builds and runs the tests
# scripts/run.sh example  the same preparation, then starts the stand-in servers and runs the example
set -euo pipefail
cd "$(dirname "$0")/.."
export ALSA_CONFIG_PATH="$PWD/scripts/asound.conf"

if ! command -v mono >/dev/null || ! command -v mariadbd >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete mariadb-server >/dev/null
fi
mysqladmin ping --silent >/dev/null 2>&1 || service mariadb start >/dev/null
mysql -e "CREATE DATABASE IF NOT EXISTS zaltevik;
  CREATE USER IF NOT EXISTS 'zaltevik'@'localhost' IDENTIFIED BY 'zaltevik';
  CREATE USER IF NOT EXISTS 'zaltevik'@'127.0.0.1' IDENTIFIED BY 'zaltevik';
  GRANT ALL ON zaltevik.* TO 'zaltevik'@'localhost';
  GRANT ALL ON zaltevik.* TO 'zaltevik'@'127.0.0.1';"
mysql zaltevik < src/POSSPRO_Library/schema.sql

case "${1:-test}" in
  test)
    dotnet test tests/ZALTEVIK.Tests.csproj | tee /tmp/zaltevik-test.log
    sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\), Skipped: *\([0-9]*\).*/\2 passed, \1 failed, \3 skipped/p' /tmp/zaltevik-test.log
    ;;
  example)
    dotnet build example/Example.csproj -nologo -clp:"ErrorsOnly;NoSummary"
    port=${ERP_PORT:-8765}
    python3 stubs/erp_server.py --port "$port" &
    server=$!
    trap 'kill $server' EXIT
    for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done
    mkdir -p example/run
    (cd example/run && mono ../bin/Debug/net48/Example.exe "http://127.0.0.1:$port/")
    ;;
esac
