#!/usr/bin/env bash
# Builds and starts the site (start.sh), runs every test against it, then stops it.
cd "$(dirname "$0")"
bash start.sh || exit 1
dotnet test tests/Tests.csproj -nologo
rc=$?
bash start.sh stop
exit $rc
