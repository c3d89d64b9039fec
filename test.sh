#!/usr/bin/env bash
# Builds every part and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build GCTools.slnx -nologo -v q
stubs/gc990/start.sh >/dev/null && stubs/gc990/start.sh 2222 >/dev/null   # the 990 stand-in (stubs/gc990)
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net452/xunit.console.exe"
set +e
mono "$runner" tests/bin/Debug/net48/Tests.dll -parallel none -noshadow | tee /tmp/xunit-out.txt
rc=${PIPESTATUS[0]}
set -e
grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' /tmp/xunit-out.txt | tail -1 |
  awk -F'[:,] *' '{ printf "%d passed, %d failed, %d skipped\n", $2-$4-$6-$8, $4+$6, $8 }'
exit $rc
