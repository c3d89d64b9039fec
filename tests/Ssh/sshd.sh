#!/usr/bin/env bash
# The host of 003's SSH jobs: Debian's own OpenSSH sshd (not a stand-in) on 127.0.0.1:PORT (default 2200) with
# password and public-key login for the local user sshjobs, SFTP (sftp-server), local and remote TCP forwarding.
# Makes the user, the host key and an RSA client key in PEM form (the form the engine reads) once, starts sshd
# unless it runs, and prints what the example and the tests take: HOST PORT USER PASSWORD KEYFILE. Run as root.
# Usage: sshd.sh [PORT]; files in ${SSHJOBS_HOME:-/tmp/sshjobs}; stop with kill $(cat /tmp/sshjobs/PORT/sshd.pid).
set -euo pipefail
port="${1:-2200}"
home="${SSHJOBS_HOME:-/tmp/sshjobs}"
dir="$home/$port"
user=sshjobs
password=sshjobs-pw
mkdir -p "$dir" /run/sshd
id "$user" >/dev/null 2>&1 || useradd -m -s /bin/bash "$user"
echo "$user:$password" | chpasswd
[ -f "$home/id_rsa" ] || ssh-keygen -q -m PEM -t rsa -b 2048 -N '' -f "$home/id_rsa"
[ -f "$home/host_ed25519" ] || ssh-keygen -q -t ed25519 -N '' -f "$home/host_ed25519"
cp "$home/id_rsa.pub" "$home/authorized_keys"

if ! { [ -f "$dir/sshd.pid" ] && kill -0 "$(cat "$dir/sshd.pid")" 2>/dev/null; }; then
  cat > "$dir/sshd_config" <<CONF
Port $port
ListenAddress 127.0.0.1
HostKey $home/host_ed25519
PidFile $dir/sshd.pid
AuthorizedKeysFile $home/authorized_keys
AllowUsers $user
PasswordAuthentication yes
PubkeyAuthentication yes
KbdInteractiveAuthentication no
StrictModes no
UsePAM no
AllowTcpForwarding yes
PermitListen any
PermitOpen any
Subsystem sftp /usr/lib/openssh/sftp-server
LogLevel ERROR
CONF
  rm -f "$dir/sshd.pid" "$dir/sshd.log"
  /usr/sbin/sshd -f "$dir/sshd_config" -E "$dir/sshd.log"
  for _ in $(seq 50); do [ -s "$dir/sshd.pid" ] && break; sleep 0.1; done
  if [ ! -s "$dir/sshd.pid" ]; then
    cat "$dir/sshd.log" >&2
    echo "sshd did not start on port $port" >&2
    exit 1
  fi
fi
echo "127.0.0.1 $port $user $password $home/id_rsa"
