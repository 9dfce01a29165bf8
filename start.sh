#!/usr/bin/env bash
# Runs the app on the stand-in device against the server stand-in serving DATAFILE
# (default stubs/Server/data.json). Device commands are read from standard input.
set -euo pipefail
data="$(realpath "${1:-$(dirname "$0")/stubs/Server/data.json}")"
cd "$(dirname "$0")"
dotnet build stubs/Server -v q -nologo >&2
dotnet build example -v q -nologo >&2
dotnet stubs/Server/bin/Debug/net10.0/Server.dll "$data" >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do
	kill -0 $server
	sleep 0.2
done
dotnet example/bin/Debug/net10.0/example.dll
