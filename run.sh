#!/usr/bin/env bash
# Melleto's commands:
#   run.sh deps                  install what building, serving and testing need (Debian packages)
#   run.sh build                 build the three parts and the tests
#   run.sh test                  build, then run the tests (they start their own site)
#   run.sh start [port] [site]   serve the site root (default Melleto.Web) on 127.0.0.1:port (8080)
#   run.sh stop [port]           stop what start started on that port
set -euo pipefail
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
PACKAGES="mono-devel mono-fastcgi-server4 nginx-light libgdiplus sqlite3 fonts-dejavu-core python3-aiosmtpd"

deps() {
	local missing=""
	for p in $PACKAGES; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
	if [ -n "$missing" ]; then
		apt-get update -qq
		DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
	fi
	pango
}

# The captcha's libgdiplus draws through Pango; from 1.47 on, Pango never sees the font that
# libgdiplus adds to a private collection and draws boxes. Bullseye's 1.46 is fetched into
# .run/pango through an apt state of its own (the system's apt and Pango stay as they are).
PANGO="$ROOT/.run/pango"
pango() {
	ls "$PANGO"/libpango-1.0.so.0* >/dev/null 2>&1 && return
	local apt="$ROOT/.run/apt" sources=/etc/apt/sources.list.d/debian.sources
	local multiarch mirror keyring
	multiarch="$(dpkg-architecture -qDEB_HOST_MULTIARCH 2>/dev/null || dpkg --print-architecture | sed 's/amd64/x86_64/;s/arm64/aarch64/;s/$/-linux-gnu/')"
	mirror="$(awk '/^URIs:/ {print $2; exit}' "$sources")"
	keyring="$(awk '/^Signed-By:/ {print $2; exit}' "$sources")"
	rm -rf "$apt" && mkdir -p "$apt/apt.conf.d" "$apt/preferences.d" "$apt/parts" "$apt/lists/partial" "$apt/cache/archives/partial" "$apt/debs" "$PANGO"
	echo "deb [signed-by=$keyring] $mirror bullseye main" > "$apt/sources.list"
	cat > "$apt/apt.conf" <<CONF
Dir::Etc "$apt";
Dir::Etc::SourceList "$apt/sources.list";
Dir::Etc::SourceParts "$apt/parts";
Dir::State::Lists "$apt/lists";
Dir::Cache "$apt/cache";
APT::Sandbox::User "root";
CONF
	APT_CONFIG="$apt/apt.conf" apt-get update -qq
	(cd "$apt/debs" && APT_CONFIG="$apt/apt.conf" apt-get download -qq \
		libpango-1.0-0=1.46.2-3 libpangoft2-1.0-0=1.46.2-3 libpangocairo-1.0-0=1.46.2-3)
	for deb in "$apt/debs"/*.deb; do dpkg-deb -x "$deb" "$apt/root"; done
	cp -a "$apt/root/usr/lib/$multiarch"/libpango*.so.0* "$PANGO/"
	rm -rf "$apt"
}

build() {
	dotnet build "$ROOT/Melleto.sln" -v q -nologo
}

runtests() {
	build
	local out="$ROOT/.run/xunit.txt"
	mkdir -p "$ROOT/.run"
	mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
		"$ROOT/tests/Melleto.Tests/bin/Debug/net48/Melleto.Tests.dll" -parallel none > "$out" 2>&1 &
	local pid=$! linger=0
	tail -n +1 -f --pid=$pid "$out" &
	# The result is read from the runner's summary; a runner that lingers after it is stopped.
	while kill -0 $pid 2>/dev/null; do
		sleep 2
		grep -q "TEST EXECUTION SUMMARY" "$out" && linger=$((linger + 2))
		[ $linger -lt 30 ] || kill -9 $pid 2>/dev/null || true
	done
	wait
	# The runner's summary: "Total: N, Errors: N, Failed: N, Skipped: N"; none counts as a failure.
	python3 - "$out" <<'PY'
import re, sys
text = open(sys.argv[1], encoding="utf-8", errors="replace").read()
m = re.findall(r"Total: (\d+), Errors: (\d+), Failed: (\d+), Skipped: (\d+)", text)
total, errors, failed, skipped = map(int, m[-1]) if m else (0, 1, 0, 0)
line = f"{total - failed - skipped} passed, {failed + errors} failed, {skipped} skipped"
print(line)
open(sys.argv[1].replace("xunit.txt", "summary.txt"), "w").write(line + "\n")
sys.exit(1 if failed + errors or not total else 0)
PY
}

start() {
	local port="${1:-8080}" site="${2:-$ROOT/Melleto.Web}"
	site="$(cd "$site" && pwd)"
	local run="$ROOT/.run/$port" fport=$((port + 1000))
	[ -f "$site/bin/Melleto.Web.dll" ] || build
	mkdir -p "$run/tmp" "$site/App_Data" "$site/Client/Fonts"
	# The database is made from the schema and first-start rows when it is missing.
	[ -f "$site/App_Data/Melleto.db" ] || sqlite3 "$site/App_Data/Melleto.db" < "$ROOT/Melleto.Data/Melleto.sql"
	# The captcha draws with this font.
	[ -f "$site/Client/Fonts/Monaco.ttf" ] || cp /usr/share/fonts/truetype/dejavu/DejaVuSansMono.ttf "$site/Client/Fonts/Monaco.ttf"
	sed -i "s#key=\"SiteNeturl\" value=\"[^\"]*\"#key=\"SiteNeturl\" value=\"http://127.0.0.1:$port/\"#" "$site/Web.config"
	cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/nginx.log;
events {}
http {
	include /etc/nginx/mime.types;
	access_log off;
	client_max_body_size 20m;
	client_body_temp_path $run/tmp/body;
	fastcgi_temp_path $run/tmp/fastcgi;
	proxy_temp_path $run/tmp/proxy;
	uwsgi_temp_path $run/tmp/uwsgi;
	scgi_temp_path $run/tmp/scgi;
	server {
		listen 127.0.0.1:$port;
		root $site;
		location /Editor/ { alias $ROOT/stubs/Editor/; }
		location = /Automat.ashx { default_type text/html; alias $ROOT/stubs/Automat.ashx; }
		location / {
			include /etc/nginx/fastcgi_params;
			fastcgi_param PATH_INFO "";
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_pass 127.0.0.1:$fport;
		}
	}
}
CONF
	LD_LIBRARY_PATH="$PANGO${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}" MONO_IOMAP=all nohup fastcgi-mono-server4 "/applications=/:$site" "/socket=tcp:127.0.0.1:$fport" \
		> "$run/mono.log" 2>&1 &
	echo $! > "$run/mono.pid"
	nginx -c "$run/nginx.conf"
	# The first request compiles and starts the application.
	for _ in $(seq 1 120); do
		case "$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$port/Default.aspx")" in 000|502) ;; *) break ;; esac
		sleep 1
	done
	echo "Melleto: http://127.0.0.1:$port/  (admin: http://127.0.0.1:$port/Control.ashx)"
}

stop() {
	local run="$ROOT/.run/${1:-8080}"
	[ -f "$run/nginx.pid" ] && kill "$(cat "$run/nginx.pid")" 2>/dev/null || true
	[ -f "$run/mono.pid" ] && kill "$(cat "$run/mono.pid")" 2>/dev/null || true
	rm -f "$run/nginx.pid" "$run/mono.pid"
}

case "${1:-}" in
	deps) deps ;;
	build) build ;;
	test) runtests ;;
	start) shift; start "$@" ;;
	stop) shift; stop "$@" ;;
	*) sed -n '2,7p' "$0"; exit 2 ;;
esac
