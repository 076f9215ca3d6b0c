#!/usr/bin/env bash
# Builds every part and runs the tests under Mono; the last line is "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
sh stubs/CameraSdk/build.sh || { echo "0 passed, 1 failed"; exit 1; }
dotnet build VMS.sln -c Debug -nologo -v q || { echo "0 passed, 1 failed"; exit 1; }
out=tests/VMS.Tests/bin/Debug/net48
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
mono "$runner" "$out/VMS.Tests.dll" -noshadow -parallel none | tee "$out/xunit.log"
rc=${PIPESTATUS[0]}
line=$(grep -E "=== TEST EXECUTION SUMMARY ===" -A3 "$out/xunit.log" | grep -E "Total: " | tail -1)
total=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
skipped=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
[ -n "$total" ] || { echo "0 passed, 1 failed"; exit 1; }
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$rc" -eq 0 ] && [ "$total" -gt 0 ]
