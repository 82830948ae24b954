#!/usr/bin/env bash
# Starts the services that the example and the tests need, all on 127.0.0.1, and installs the
# Debian packages that are missing. Stand-ins: aiosmtpd writing a Maildir for the mail server,
# CUPS with a PDF queue that has trays for the printer, MariaDB for the SQL Server database, and
# Apache httpd with mod_mono for the host's web server, serving a copy of example/ with the
# built router in its bin/. Run it after the build.
set -eu
root=$(cd "$(dirname "$0")/.." && pwd)
port=8081
mail=/tmp/cybevex-mail
site=/var/lib/cybevex-example
run=/tmp/cybevex-httpd

packages="mono-complete apache2 libapache2-mod-mono mono-apache-server4 python3-aiosmtpd cups printer-driver-cups-pdf mariadb-server curl"
missing=$(for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q --no-install-recommends $missing
fi

# SMTP server: one file per mail in $mail/new.
if ! pgrep -f "aiosmtpd .*127.0.0.1:2525" >/dev/null; then
  rm -rf "$mail"
  nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$mail" >/tmp/cybevex-smtp.log 2>&1 &
fi

# MariaDB: the database and user of the routers' connection string.
if ! mysqladmin ping --silent 2>/dev/null; then
  nohup mysqld_safe --bind-address=127.0.0.1 >/tmp/cybevex-mariadb.log 2>&1 &
  for i in $(seq 60); do mysqladmin ping --silent 2>/dev/null && break; sleep 1; done
fi
mysql -uroot <<'SQL'
CREATE DATABASE IF NOT EXISTS cybevex;
CREATE USER IF NOT EXISTS 'cybevex'@'127.0.0.1' IDENTIFIED BY 'cybevex';
GRANT ALL ON cybevex.* TO 'cybevex'@'127.0.0.1';
SQL

# CUPS: the printer queue Office, with trays "Tray 1" to "Tray 4" and "Manual Feed".
pgrep -x cupsd >/dev/null || cupsd
for i in $(seq 30); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 1; done
lpstat -p Office >/dev/null 2>&1 || lpadmin -p Office -E -v cups-pdf:/ -m drv:///sample.drv/generpcl.ppd

# Apache httpd with mod_mono, as www-data, serving a copy of the example.
[ -f "$run/httpd.pid" ] && /usr/sbin/apache2 -f "$run/httpd.conf" -k stop 2>/dev/null || true
pkill -f mod-mono-server4 || true
sleep 1
# The old httpd may still hold the port for a moment after it is told to stop.
for i in $(seq 30); do curl -s -o /dev/null "http://127.0.0.1:$port/" || break; sleep 1; done
rm -rf "$site" "$run"
mkdir -p "$site/bin" "$run"
cp -r "$root/example/." "$site/"
cp "$root"/src/bin/Debug/net48/*.dll "$site/bin/"
chown -R www-data:www-data "$site" "$run"
cat > "$run/httpd.conf" <<EOF
ServerRoot /etc/apache2
ServerName 127.0.0.1
Listen 127.0.0.1:$port
PidFile $run/httpd.pid
ErrorLog $run/error.log
User www-data
Group www-data
LoadModule mpm_prefork_module /usr/lib/apache2/modules/mod_mpm_prefork.so
LoadModule authz_core_module /usr/lib/apache2/modules/mod_authz_core.so
LoadModule mono_module /usr/lib/apache2/modules/mod_mono.so
MonoServerPath default /usr/bin/mod-mono-server4
MonoApplications default "/:$site"
<Location />
  SetHandler mono
  Require all granted
</Location>
EOF
/usr/sbin/apache2 -f "$run/httpd.conf" -k start
for i in $(seq 120); do curl -sf -o /dev/null "http://127.0.0.1:$port/Default.aspx" && break; sleep 1; done
curl -sf -o /dev/null "http://127.0.0.1:$port/Default.aspx"
