#!/usr/bin/env bash
# Stand-in for the 990 micro GC, a device reached by SSH: starts Debian's OpenSSH sshd on 127.0.0.1:PORT
# (default 22) whose ForceCommand (instrument.sh) runs each command the client sends in a state folder that
# holds the instrument's paths. Makes the host key and the RSA client key (PEM) once, starts placeholder
# processes under the names the performance job watches, and prints the client key's path.
# Usage: start.sh [PORT]; state in ${GC990_HOME:-/tmp/gc990}/PORT/state (delete it to start afresh).
set -euo pipefail
port="${1:-22}"
stub="$(cd "$(dirname "$0")" && pwd)"
home="${GC990_HOME:-/tmp/gc990}"
dir="$home/$port"
root="$dir/state"
mkdir -p "$dir" /run/sshd
[ -f "$home/id_rsa" ] || ssh-keygen -q -m PEM -t rsa -b 2048 -N '' -f "$home/id_rsa"
[ -f "$home/host_ed25519" ] || ssh-keygen -q -t ed25519 -N '' -f "$home/host_ed25519"
cp "$home/id_rsa.pub" "$home/authorized_keys"

# a state left by another checkout links to its tools: make it afresh
if [ "$(readlink "$root/sbin/reboot2golden" 2>/dev/null)" != "$stub/tools/reboot2golden" ]; then
  rm -rf "$root"
  mkdir -p "$root"/{mnt/store/log,var/run,root,sbin,usr/bin,usr/local/bin,home/agilent/webupdate,redis}
  ln -s "$stub/tools/reboot2golden" "$root/sbin/reboot2golden"
  ln -s "$stub/tools/redis-cli" "$root/usr/local/bin/redis-cli"
  ln -s "$stub/tools/truncate_logs" "$root/usr/bin/truncate_logs"
  for updater in fwUpdate fwUpdate.sh GasifierFwUpdate; do
    ln -s "$stub/tools/board_update" "$root/home/agilent/webupdate/$updater"
  done
  echo '{"licenses":[],"version":{"ANYAPP":"2.2.100","channel_1":"1.0.0","channel_2":"1.0.0","channel_3":"1.0.0","channel_4":"1.0.0","field_case":null,"IOC":"1.0.0","MPU":"2.2.100","pump_1":"1.0.0","pump_2":"1.0.0","gasifier":null}}' > "$root/redis/gc.version"
fi

if ! { [ -f "$home/placeholders.pids" ] && kill -0 "$(head -1 "$home/placeholders.pids")" 2>/dev/null; }; then
  : > "$home/placeholders.pids"
  for name in 4900app.exe webapi-streaming webapi-rest humblui HistoryLogDaemon redis-server \
      "nginx: master process" "nginx: worker process" 990dataviewer.exe; do
    setsid bash -c 'exec -a "$0" sleep infinity' "$name" </dev/null >/dev/null 2>&1 &
    echo $! >> "$home/placeholders.pids"
  done
fi

if ! { [ -f "$dir/sshd.pid" ] && kill -0 "$(cat "$dir/sshd.pid")" 2>/dev/null; }; then
  cat > "$dir/sshd_config" <<CONF
Port $port
ListenAddress 127.0.0.1
HostKey $home/host_ed25519
PidFile $dir/sshd.pid
AuthorizedKeysFile $home/authorized_keys
PermitRootLogin prohibit-password
PasswordAuthentication no
KbdInteractiveAuthentication no
PubkeyAcceptedAlgorithms +ssh-rsa
StrictModes no
UsePAM no
LogLevel ERROR
ForceCommand $stub/instrument.sh $root
CONF
  rm -f "$dir/sshd.pid" "$dir/sshd.log"
  /usr/sbin/sshd -f "$dir/sshd_config" -E "$dir/sshd.log"
  for _ in $(seq 50); do [ -s "$dir/sshd.pid" ] && break; sleep 0.1; done
  if [ ! -s "$dir/sshd.pid" ]; then
    cat "$dir/sshd.log" >&2
    echo "the stand-in's sshd did not start on port $port (a system sshd there? service ssh stop)" >&2
    exit 1
  fi
fi
echo "$home/id_rsa"
