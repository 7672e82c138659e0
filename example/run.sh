#!/usr/bin/env bash
# Runs the example as a host program starts up, against the stand-ins of stubs/ on loopback:
# builds it, starts the SQL Server and update web stand-ins, runs it from this folder (which holds
# its Sqls), and stops the stand-ins when it ends. The databases live in example/data; the first
# run creates them at version 1.0. Usage: example/run.sh [debug] [browser]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
stubs="$here/../stubs"
dotnet build "$here/Example.csproj" -nologo -v q

if [ ! -d "$here/data" ]; then
    mkdir "$here/data"
    python3 - "$here/data" <<'PY'
import sqlite3, sys
for name in ('Seguimiento', 'Generica'):
    sqlite3.connect('%s/%s.db' % (sys.argv[1], name)).execute("CREATE VIEW VersionBD AS SELECT '1.0' AS Version")
PY
fi

python3 "$stubs/sqlserver.py" 14332 "$here/data" & sql=$!
python3 "$stubs/updateserver.py" 18082 "$here/web" & web=$!
trap 'kill $sql $web' EXIT
for port in 14332 18082; do
    until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.1; done
done

cd "$here"
PATH="$stubs:$PATH" mono bin/Debug/net48/Example.exe Demo 1.0.0.0 "$@"
