#!/usr/bin/env bash
# Starts the forum on http://127.0.0.1:$PORT/ (8080): the mail server, fastcgi-mono-server4 and nginx.
# SITE (default src/) is the web root, MAILDIR (default mail/) where mail lands. Stopping it stops all three.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
SITE="${SITE:-$here/src}"
PORT="${PORT:-8080}"
FCGI=$((PORT + 1000))
MAILDIR="${MAILDIR:-$here/mail}"
[ "$SITE" != "$here/src" ] || dotnet build "$here/src/foruminaspnet.csproj" -v q
[ -f "$SITE/App_Data/forum.db" ] || sqlite3 "$SITE/App_Data/forum.db" < "$SITE/App_Data/schema.sql" > /dev/null
mkdir -p "$MAILDIR/cur" "$MAILDIR/new" "$MAILDIR/tmp" "$SITE/files"
run="$(mktemp -d)"
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
sed -e "s|@PORT@|$PORT|g" -e "s|@FCGI@|$FCGI|g" -e "s|@SITE@|$SITE|g" -e "s|@RUN@|$run|g" "$here/nginx.conf" > "$run/nginx.conf"
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox "$MAILDIR" &
cd "$SITE"
fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI &
nginx -p "$run" -c "$run/nginx.conf" &
echo "Forum on http://127.0.0.1:$PORT/"
wait
