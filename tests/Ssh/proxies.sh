#!/usr/bin/env bash
# The proxies of 003's Firewall jobs, real servers from Debian in front of tests/Ssh/sshd.sh's sshd, each on its own
# 127.0.0.1 port: tinyproxy (HTTP CONNECT, BasicAuth), microsocks (SOCKS5 with a user and password) and OpenSSH's
# dynamic forwarding, ssh -N -D to that sshd as its user with its key (SOCKS4, SOCKS4A and SOCKS5, no authentication).
# Starts each one unless it runs, and prints what the example and the tests take, one FIREWALL a line in the form
# TYPE:HOST:PORT[:USER:PASSWORD]: fwTunnel (tinyproxy), fwSOCKS5 (microsocks), fwSOCKS4, fwSOCKS4A, fwSOCKS5 (ssh -D).
# Run as root. Usage: proxies.sh; files in ${SSHJOBS_HOME:-/tmp/sshjobs}/proxies; stop one with
# kill $(cat /tmp/sshjobs/proxies/NAME.pid), NAME tinyproxy, microsocks or ssh-D.
set -euo pipefail
read -r sshhost sshport sshuser _ key < <("$(dirname "$0")/sshd.sh")
dir="${SSHJOBS_HOME:-/tmp/sshjobs}/proxies"
user=proxyjobs
password=proxyjobs-pw
mkdir -p "$dir"

# start NAME PORT COMMAND...: runs COMMAND in the background unless NAME's pid runs, then waits for PORT. (A killed
# proxy may stay a zombie that no one reaps, so its state counts, not kill -0.)
start() {
  local name="$1" port="$2"; shift 2
  if ! { [ -f "$dir/$name.pid" ] && grep -qs '^State:[[:space:]]*[^Z[:space:]]' "/proc/$(cat "$dir/$name.pid")/status"; }; then
    setsid "$@" >"$dir/$name.log" 2>&1 </dev/null &
    echo $! > "$dir/$name.pid"
    for _ in $(seq 50); do (: <"/dev/tcp/127.0.0.1/$port") 2>/dev/null && return; sleep 0.1; done
    cat "$dir/$name.log" >&2
    echo "$name did not start on port $port" >&2
    exit 1
  fi
}

cat > "$dir/tinyproxy.conf" <<CONF
Port 28470
Listen 127.0.0.1
Timeout 600
MaxClients 20
Allow 127.0.0.1
BasicAuth $user $password
LogLevel Error
CONF
start tinyproxy 28470 tinyproxy -d -c "$dir/tinyproxy.conf"
start microsocks 28471 microsocks -i 127.0.0.1 -p 28471 -u "$user" -P "$password"
start ssh-D 28472 ssh -N -D 127.0.0.1:28472 -i "$key" -p "$sshport" -o BatchMode=yes -o ExitOnForwardFailure=yes \
  -o StrictHostKeyChecking=no -o UserKnownHostsFile=/dev/null -o LogLevel=ERROR "$sshuser@$sshhost"
echo "fwTunnel:127.0.0.1:28470:$user:$password"
echo "fwSOCKS5:127.0.0.1:28471:$user:$password"
echo "fwSOCKS4:127.0.0.1:28472"
echo "fwSOCKS4A:127.0.0.1:28472"
echo "fwSOCKS5:127.0.0.1:28472"
