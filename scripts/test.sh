#!/usr/bin/env bash
# Builds every BuyOut assembly (BuyOut.sln) and runs all test assemblies under Mono.
# Closes with the line "N passed, N failed, N skipped"; exits non-zero when the build or a test fails.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build BuyOut.sln -nologo -v q -clp:ErrorsOnly || exit 1
# The stand-ins (SQL Server, SendGrid, licence server) and the Windows sign-in mapping, where present.
if [ -f scripts/services.sh ]; then source scripts/services.sh start || exit 1; fi
if [ -z "${DISPLAY:-}" ]; then
    Xvfb :97 -screen 0 1280x1024x24 >/dev/null 2>&1 &
    xvfb=$!
    export DISPLAY=:97
    sleep 1
fi
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
dlls=$(ls tests/*/bin/Debug/*.Tests.dll)
log=$(mktemp)
mono "$runner" $dlls -noshadow -parallel none 2>&1 | tee "$log"
status=${PIPESTATUS[0]}
[ -n "${xvfb:-}" ] && kill "$xvfb" 2>/dev/null
if [ -f scripts/services.sh ]; then source scripts/services.sh stop; fi
# One summary line per test assembly: "Name  Total: T, Errors: E, Failed: F, Skipped: S, Time: ..." (numbers padded)
read total errors failed skipped < <(grep -E '^\s+\S+\s+Total: +[0-9]+' "$log" | sed -E 's/.*Total: +([0-9]+), Errors: +([0-9]+), Failed: +([0-9]+), Skipped: +([0-9]+).*/\1 \2 \3 \4/' |
    awk '{t+=$1; e+=$2; f+=$3; s+=$4} END {print t+0, e+0, f+0, s+0}')
rm -f "$log"
failed=$((failed + errors))
echo "$((total - failed - skipped)) passed, $failed failed, $skipped skipped"
[ "$status" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$total" -gt 0 ]
