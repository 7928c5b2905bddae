#!/usr/bin/env bash
# Builds everything and runs all tests under Mono and Xvfb; PostgreSQL and the mainsub database come
# from 001_quasarel/db.sh. Ends with one line "N passed, N failed".
set -e
cd "$(dirname "$0")"
001_quasarel/db.sh
dotnet build -nologo -v q tests/Tests.csproj
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
status=0
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Tests.dll \
    -noshadow -xml tests/bin/results.xml || status=$?
total() { grep -o "<assembly [^>]* $1=\"[0-9]*\"" tests/bin/results.xml | grep -o "$1=\"[0-9]*\"" | tr -dc 0-9; }
echo "$(total passed) passed, $(total failed) failed"
exit $status
