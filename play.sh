#!/usr/bin/env bash
# Starts the server stand-in and the Player against it; the Player reads commands from stdin.
# usage: ./play.sh [port] < commands.txt   (or type commands)
set -euo pipefail
cd "$(dirname "$0")"
PORT="${1:-8642}"
dotnet build OceanClient.sln -v q -nologo >/dev/null
dotnet stubs/server/bin/Debug/net10.0/Server.dll "$PORT" > server.log 2>&1 &
SERVER=$!
trap 'kill $SERVER' EXIT
sleep 1
BLU_GRAFFITI_SERVER=local BLU_LOCAL_SERVER="http://127.0.0.1:$PORT" BLU_SOCIAL_SERVER="http://127.0.0.1:$PORT" BLU_EXTERNAL_IP_SERVER="http://127.0.0.1:$PORT/ip/" \
	dotnet stubs/Player/bin/Debug/net10.0/Player.dll
