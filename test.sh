#!/usr/bin/env bash
# Builds every part, starts the 990 stand-in and runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build GCTools.slnx -nologo -v q
stubs/gc990/start.sh >/dev/null && stubs/gc990/start.sh 2222 >/dev/null   # the 990 stand-in (stubs/gc990)
tests/Ssh/sshd.sh >/dev/null   # Debian's OpenSSH sshd on 127.0.0.1:2200, the host of 003's SSH jobs
tests/Ssh/proxies.sh >/dev/null   # tinyproxy, microsocks and ssh -D before it on 127.0.0.1:28470-28472, for 003's Firewall jobs
# MainForm reads Instruments.xml from Application.StartupPath, the started exe's folder under Mono:
# the console runner runs from beside Tests.dll.
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net452"
out=tests/bin/Debug/net48
cp "$runner"/{xunit.console.exe,xunit.console.exe.config,xunit.runner.utility.net452.dll,xunit.runner.reporters.net452.dll} "$out"/
set +e
xvfb-run -a mono "$out/xunit.console.exe" "$out/Tests.dll" -parallel none -noshadow | tee "$out/xunit-out.txt"
rc=${PIPESTATUS[0]}
set -e
grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$out/xunit-out.txt" | tail -1 |
  awk -F'[:,] *' '{ printf "%d passed, %d failed, %d skipped\n", $2-$4-$6-$8, $4+$6, $8 }'
exit $rc
