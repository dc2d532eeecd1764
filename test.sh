#!/usr/bin/env bash
# Builds the whole solution and runs every test under Mono; prints "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build EvveTra.sln -nologo -clp:NoSummary -v:q || { echo "build failed"; exit 1; }
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
out=$(mktemp)
xvfb-run -a mono "$runner" tests/bin/Debug/Tests.dll -noappdomain -parallel none 2>&1 | tee "$out"
line=$(grep -oP 'Total: \d+, Errors: \d+, Failed: \d+, Skipped: \d+' "$out" | tail -1)
[ -n "$line" ] || { echo "0 passed, 1 failed"; exit 1; }
read -r total errors failed skipped < <(echo "$line" | grep -oP '\d+' | tr '\n' ' ')
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
[ "$((failed + errors))" -eq 0 ] && [ "$total" -gt 0 ]
