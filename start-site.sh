#!/usr/bin/env bash
# Serves site/ (or the folder given second) at http://127.0.0.1:PORT/ (8080 unless given first):
# nginx hands every request to Mono's ASP.NET FastCGI server. Stopping this script stops both.
set -eu
port=${1:-8080}
site=$(cd "${2:-$(dirname "$0")/site}" && pwd)
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
user root;
pid $run/nginx.pid;
error_log stderr;
events {}
http {
    access_log off;
    client_body_temp_path $run;
    fastcgi_temp_path $run;
    server {
        listen 127.0.0.1:$port;
        location ~ ^/(App_Data|bin)/ { return 404; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME $site\$fastcgi_script_name;
            fastcgi_pass unix:$run/fastcgi.sock;
        }
    }
}
CONF
nginx -c "$run/nginx.conf" -g 'daemon off;' &
trap 'kill $! 2>/dev/null; rm -rf "$run"' EXIT
fastcgi-mono-server4 /applications=/:"$site" /socket=unix /filename="$run/fastcgi.sock"
