#!/usr/bin/env bash
# Builds the program and the tests, then runs the tests under Mono in a virtual display.
# Prints "N passed, F failed" and exits non-zero on any failure or error.
set -u
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build tests/ECULogger.Tests/ECULogger.Tests.csproj -nologo -v q || exit 1
runner="$(find ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48 -name xunit.console.exe | head -n 1)"
out="$(mktemp)"
# The tests get their own home folder, so the user settings and storage folders they create
# (application data and documents under Mono follow HOME) never touch the user's own.
testhome="$(mktemp -d)"
HOME="$testhome" XDG_CONFIG_HOME="$testhome/.config" xvfb-run -a mono "$runner" tests/ECULogger.Tests/bin/Debug/net48/ECULogger.Tests.dll -parallel none "$@" 2>&1 | tee "$out"
summary="$(grep -E 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+' "$out" | tail -n 1)"
rm -rf "$out" "$testhome"
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
if [ -z "$summary" ]; then echo "0 passed, 1 failed"; exit 1; fi
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$failed" -eq 0 ] && [ "$errors" -eq 0 ] && [ "$total" -gt 0 ]
