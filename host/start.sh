#!/bin/bash
# Start command: the server stand-in with its shipped data (stubs/GameServer/data) in the background, then the host; the server stops with the host.
# An argument names the scene to start in (a scene of host/settings.json: MapEditor, DefenceBattleEditor); the first one otherwise.
set -e
cd "$(dirname "$0")/.."
dotnet build stubs/GameServer/GameServer.csproj -v q -nologo >/dev/null
dotnet build host/Host.csproj -v q -nologo >/dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --data stubs/GameServer/data </dev/null &
server=$!
trap 'kill $server' EXIT
sleep 1
dotnet host/bin/Debug/net10.0/Host.dll host/settings.json "$@"
