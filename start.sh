#!/usr/bin/env bash
# Starts the Portal site: Mono's ASP.NET (fastcgi-mono-server4) behind nginx, both on 127.0.0.1.
# PORT (default 8080) is the site's port; the FastCGI server listens on PORT+1.
# Stays in the foreground until it is stopped (Ctrl-C or TERM), then stops both.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
root="$here/src/Portal/Web.Portal.Web/Portal.Web"
port=${PORT:-8080}
fcgi=$((port + 1))
run=$(mktemp -d)
sed -e "s|@PORT@|$port|; s|@FCGI@|$fcgi|; s|@ROOT@|$root|; s|@RUN@|$run|g; s|@USER@|$(id -un)|" "$here/nginx.conf" > "$run/nginx.conf"
fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:$fcgi &
mono_pid=$!
nginx -p "$run" -c "$run/nginx.conf" -e stderr &
nginx_pid=$!
trap 'kill $nginx_pid $mono_pid 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
wait -n
