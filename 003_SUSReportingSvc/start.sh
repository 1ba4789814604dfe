#!/bin/bash
# Starts the reporting service SUSRptSvc.exe (in the folder given, else the build's) under
# mono-service, after the SQL Server stand-in. Its event log is kept in <folder>/eventlog and the
# remote-registry stand-in reads $SUS_REMOTE_REGISTRY (default <folder>/registry).
# Stop it with: kill $(cat <folder>/SUSRptSvc.lock)
set -e
here=$(cd "$(dirname "$0")" && pwd)
dir=$(cd "${1:-$here/bin/Debug/net48}" && pwd)
"$here/../stubs/SqlServer/start.sh"
mkdir -p "$dir/eventlog"
export MONO_EVENTLOG_TYPE="local:$dir/eventlog" MONO_IOMAP=all SUS_REMOTE_REGISTRY="${SUS_REMOTE_REGISTRY:-$dir/registry}"
mono-service -l:"$dir/SUSRptSvc.lock" -d:"$dir" "$dir/SUSRptSvc.exe"
echo "SUSRptSvc started; stop it with: kill \$(cat $dir/SUSRptSvc.lock)"
