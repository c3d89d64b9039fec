#!/usr/bin/env bash
# Stand-in for the 990 micro GC's shell (sshd's ForceCommand, set by start.sh): writes the command the client
# sent into the instrument's log, rewrites the instrument's paths in it into the state folder given as $1
# and runs it there, with top and ps answering in the instrument's busybox format (bin/).
root="$1"
echo "$(date '+%F %T') $SSH_ORIGINAL_COMMAND" >> "$root/mnt/store/log/messages"
cmd="$(printf '%s' "$SSH_ORIGINAL_COMMAND" | sed -E "s#(^|[[:space:]'\"=])(/mnt/store|/home/agilent|/sbin/reboot2golden|/usr/local/bin/redis-cli|/usr/bin/truncate_logs|/var/run)#\1$root\2#g")"
cd "$root/root"
PATH="$(dirname "$0")/bin:$PATH" exec bash -c "$cmd"
