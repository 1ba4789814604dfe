#!/bin/bash
# Starts the SQL Server stand-in: MariaDB (its own data folder under .run/, 127.0.0.1 only), the
# SUSReport database from database/schema.sql when it is not there yet, then the TDS listener
# on 127.0.0.1:${SQL_PORT:-14330}. Does nothing for what already runs.
set -e
root=$(cd "$(dirname "$0")/../.." && pwd)
run="$root/.run/db"
sqlport=${SQL_PORT:-14330}
mariaport=${MARIADB_PORT:-3307}
mkdir -p "$run"
listening() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
wait_for() { for _ in $(seq 120); do listening "$1" && return 0; sleep 0.5; done; echo "nothing listens on $1" >&2; exit 1; }

if ! listening "$mariaport"; then
	cat > "$run/my.cnf" <<CNF
[mysqld]
user=root
datadir=$run/data
socket=$run/mysqld.sock
pid-file=$run/mysqld.pid
port=$mariaport
bind-address=127.0.0.1
lower_case_table_names=1
CNF
	[ -d "$run/data/mysql" ] || mariadb-install-db --defaults-file="$run/my.cnf" > "$run/install.log" 2>&1
	nohup mariadbd --defaults-file="$run/my.cnf" > "$run/mariadb.log" 2>&1 &
	wait_for "$mariaport"
fi
if [ -z "$(mariadb --socket="$run/mysqld.sock" -N -e "SHOW DATABASES LIKE 'susreport'")" ]; then
	mariadb --socket="$run/mysqld.sock" -e "CREATE DATABASE SUSReport; CREATE USER IF NOT EXISTS 'sus'@'127.0.0.1' IDENTIFIED BY 'sus'; GRANT ALL ON SUSReport.* TO 'sus'@'127.0.0.1';"
	mariadb --socket="$run/mysqld.sock" SUSReport < "$root/database/schema.sql"
fi
if ! listening "$sqlport"; then
	nohup dotnet "$root/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" "$sqlport" \
		"Server=127.0.0.1;Port=$mariaport;User ID=sus;Password=sus;Database=SUSReport" > "$run/sqlserver.log" 2>&1 &
	wait_for "$sqlport"
fi
