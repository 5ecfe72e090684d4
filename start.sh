#!/usr/bin/env bash
# Starts the chat site under Mono's ASP.NET FastCGI host behind nginx.
# Usage: ./start.sh [site-folder] [port]   (defaults: galtaVan 8080)
set -eu
here=$(cd "$(dirname "$0")" && pwd)
site=$(cd "${1:-$here/galtaVan}" && pwd)
port=${2:-8080}

if [ ! -f "$site/bin/galtaVan.dll" ]; then
  dotnet build "$site/galtaVan.csproj" -nologo -v q
fi

run=$(mktemp -d)
sock=$run/fcgi.sock
mkdir -p "$run/tmp"
cat > "$run/nginx.conf" <<CONF
daemon off;
user root;
worker_processes 1;
pid $run/nginx.pid;
error_log $run/error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $run/tmp/body;
  fastcgi_temp_path $run/tmp/fastcgi;
  proxy_temp_path $run/tmp/proxy;
  uwsgi_temp_path $run/tmp/uwsgi;
  scgi_temp_path $run/tmp/scgi;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass unix:$sock;
    }
  }
}
CONF

export MONO_IOMAP=all
fastcgi-mono-server4 --applications=/galtaVan:"$site" --socket=unix --filename="$sock" &
fcgi=$!
nginx -c "$run/nginx.conf" &
web=$!
trap 'kill $web $fcgi 2>/dev/null; wait 2>/dev/null; rm -rf "$run"' EXIT INT TERM
echo "Admin: http://localhost:$port/galtaVan/amWeb/adminMgr.aspx"
echo "Users: http://localhost:$port/galtaVan/amWeb/login.aspx"
wait -n $fcgi $web
