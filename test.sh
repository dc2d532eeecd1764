#!/usr/bin/env bash
# Builds the whole solution and runs every test under Mono; prints "N passed, N failed".
# The tests of the Windows program (tests/WelveVik) drive one running program each process, so each
# of their classes runs in a runner process of its own, after the other tests.
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build EvveTra.sln -nologo -clp:NoSummary -v:q || { echo "build failed"; exit 1; }
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
# The Windows program keeps its local data under LocalApplicationData: one folder a clone, so that
# two clones' runs on one machine do not share it.
export XDG_DATA_HOME="$PWD/tests/bin/data"
passed=0; failed=0; skipped=0; report=""
run() {
  local out line total errors fail skip
  out=$(mktemp)
  # A runner that hangs on its way out after its summary is stopped; its summary still counts.
  timeout -k 10 1200 xvfb-run -a mono "$runner" tests/bin/Debug/Tests.dll -noappdomain -parallel none "$@" 2>&1 | tee "$out"
  line=$(grep -oP 'Total: \d+, Errors: \d+, Failed: \d+, Skipped: \d+' "$out" | tail -1)
  report+=$(grep -F '[FAIL]' "$out" | sed 's/^/\n/')
  if [ -z "$line" ]; then failed=$((failed + 1)); report+=$'\n'"no result: $*"; return; fi
  read -r total errors fail skip < <(echo "$line" | grep -oP '\d+' | tr '\n' ' ')
  passed=$((passed + total - fail - skip)); failed=$((failed + fail + errors)); skipped=$((skipped + skip))
}
run -nonamespace Tests.WelveVik
for file in tests/WelveVik/*Tests.cs; do
  run -class "Tests.WelveVik.$(basename "$file" .cs)"
done
[ -n "$report" ] && echo "failed:$report"
echo "$passed passed, $failed failed, $skipped skipped"
[ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
