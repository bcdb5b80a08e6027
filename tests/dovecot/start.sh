#!/bin/bash
# Starts the loopback IMAP server for the destination-21 tests: dovecot with dovecot.conf and the
# test user in users, as root in a fresh private dir, IMAP over TLS (self-signed cert) on
# 127.0.0.1:PORT, stopped after SECONDS at the latest. Prints the dir, which is removed once the
# server has stopped; stop it early with  kill $(cat DIR/run/master.pid)
# Usage: start.sh [PORT (10993)] [SECONDS (1800)]
set -e
PORT=${1:-10993}
HERE=$(cd "$(dirname "$0")" && pwd)
DIR=$(mktemp -d /tmp/pstwizard-imap.XXXXXX)
chmod 755 "$DIR"
mkdir "$DIR/home"
chown dovecot:dovecot "$DIR/home"
openssl req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=127.0.0.1 \
  -keyout "$DIR/key.pem" -out "$DIR/cert.pem" 2>/dev/null
sed "s|@DIR@|$DIR|g; s|@PORT@|$PORT|g" "$HERE/dovecot.conf" > "$DIR/dovecot.conf"
cp "$HERE/users" "$DIR/users"
(timeout "${2:-1800}" /usr/sbin/dovecot -F -c "$DIR/dovecot.conf" || true; rm -rf "$DIR") </dev/null >>"$DIR/dovecot.log" 2>&1 &
for i in $(seq 100); do
  (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && { echo "$DIR"; exit 0; }
  sleep 0.1
done
cat "$DIR/dovecot.log" >&2
exit 1
