#!/usr/bin/env bash
# Builds everything (library, programs, stand-ins) and runs all tests under Mono and Xvfb.
# Ends with the line "N passed, N failed"; exits non-zero when a test fails or the build breaks.
cd "$(dirname "$0")"
export MONO_IOMAP=all
log=$(mktemp)
dotnet build AlneTia.slnx -nologo -v q || { echo "build failed"; echo "0 passed, 1 failed"; exit 1; }
timeout 1800 xvfb-run -a -s "-screen 0 1280x1024x24" dotnet test AlneTia.slnx --no-build -m:1 2>&1 | tee "$log"
status=${PIPESTATUS[0]}
passed=$(grep -oE "Passed: +[0-9]+" "$log" | awk '{s += $2} END {print s + 0}')
failed=$(grep -oE "Failed: +[0-9]+" "$log" | awk '{s += $2} END {print s + 0}')
rm -f "$log"
echo "$passed passed, $failed failed"
[ "$status" = 0 ] && [ "$failed" = 0 ] && [ "$passed" -gt 0 ]
