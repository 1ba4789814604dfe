#!/bin/bash
# Installs what this machine lacks (Mono, its service host and FastCGI server, nginx, MariaDB,
# gcc), then builds the three parts for net48, the SQL Server stand-in and the tests.
set -e
cd "$(dirname "$0")"
packages="mono-runtime mono-devel mono-4.0-service mono-fastcgi-server4 libmono-system-web4.0-cil
	libmono-system-data4.0-cil libmono-system-serviceprocess4.0-cil libmono-system-configuration-install4.0-cil
	mariadb-server mariadb-client nginx gcc curl"
missing=$(for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
	apt-get update -q
	DEBIAN_FRONTEND=noninteractive apt-get install -y -q $missing
fi
dotnet build SUS.slnx
