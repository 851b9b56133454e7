#!/usr/bin/env bash
# Installs what is missing, builds the program, its stand-ins and the tests, and runs all tests.
set -euo pipefail
cd "$(dirname "$0")"

need=()
for cmd in mono:mono-complete xvfb-run:xvfb xauth:xauth socat:socat gcc:gcc python3:python3; do
  command -v "${cmd%%:*}" >/dev/null || need+=("${cmd##*:}")
done
if [ ${#need[@]} -gt 0 ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y "${need[@]}"
fi

dotnet build MixConfigurator.slnx -c Debug
gcc -shared -fPIC -O2 -o stubs/serial/ptyioctl.so stubs/serial/ptyioctl.c -ldl

runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
export LD_PRELOAD=$PWD/stubs/serial/ptyioctl.so
out=$(mktemp)
# A run whose display could not be opened is tried once more.
for attempt in 1 2; do
  status=0
  # A home of its own: Mono keeps the file dialogs' last folder and the user settings there.
  HOME=$(mktemp -d) xvfb-run -a -n $((100 + RANDOM % 800)) mono "$runner" tests/MixConfigurator.Tests/bin/Debug/net48/MixConfigurator.Tests.dll -parallel none 2>&1 | tee "$out" || status=$?
  grep -q "Could not open display" "$out" || break
done
total=$(sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$out" | tail -1)
read -r t e f sk <<<"${total:-0 0 0 0}"
echo "$((t - f - sk)) passed, $((f + e)) failed, $sk skipped"
[ "$status" -eq 0 ] && [ "$t" -gt 0 ] && [ "$f" -eq 0 ] && [ "$e" -eq 0 ]
