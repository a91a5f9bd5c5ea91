#!/usr/bin/env bash
# Builds and starts the program (start.sh) on a fresh database, then builds and runs the tests under Mono.
# Ends with a line "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
RESET_DATABASE=1 ./start.sh
command -v pdftotext >/dev/null || DEBIAN_FRONTEND=noninteractive apt-get install -y -qq poppler-utils >/dev/null
dotnet build tests/Insurance.Tests/Insurance.Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
set +e
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/Insurance.Tests/bin/Debug/Insurance.Tests.dll -noshadow 2>&1 | tee .run/tests.log
status=${PIPESTATUS[0]}
set -e
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' .run/tests.log | tail -1)
read -r total errors failed skipped <<<"$(echo "$summary" | tr -dc '0-9 ' | tr -s ' ')"
echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed, $skipped skipped"
[ "$status" -eq 0 ] && [ -n "$summary" ]
