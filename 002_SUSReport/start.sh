#!/bin/bash
# Serves the report site (the folder src/, its code-behind built into src/bin) on
# 127.0.0.1:${1:-8080}: fastcgi-mono-server4 behind nginx, after the SQL Server stand-in.
set -e
here=$(cd "$(dirname "$0")" && pwd)
port=${1:-8080}
run="$(cd "$here/.." && pwd)/.run/site-$port"
mkdir -p "$run"
"$here/../stubs/SqlServer/start.sh"
[ -f "$run/nginx.pid" ] && kill "$(cat "$run/nginx.pid")" 2>/dev/null || true
pkill -f "fastcgi-mono-server4.exe.*$run/fcgi.sock" || true
rm -f "$run/fcgi.sock"
cat > "$run/nginx.conf" <<CONF
user root;
daemon on;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
	include /etc/nginx/mime.types;
	access_log off;
	client_body_temp_path $run;
	fastcgi_temp_path $run;
	server {
		listen 127.0.0.1:$port;
		root $here/src;
		index Default.aspx;
		location ~ \.(aspx|axd)\$ {
			include /etc/nginx/fastcgi_params;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
			fastcgi_pass unix:$run/fcgi.sock;
		}
	}
}
CONF
nohup fastcgi-mono-server4 --applications=/:"$here/src" --socket=unix:"$run/fcgi.sock" > "$run/fastcgi.log" 2>&1 &
nginx -c "$run/nginx.conf" -p "$run"
for _ in $(seq 120); do
	curl -sf -o /dev/null "http://127.0.0.1:$port/sitemap.aspx" && { echo "SUS Report at http://127.0.0.1:$port/"; exit 0; }
	sleep 1
done
echo "the site did not answer; see $run/fastcgi.log" >&2
exit 1
