#!/usr/bin/env bash
# Starts the game server stand-in and the player stand-in together; type the player's commands.
set -eu
cd "$(dirname "$0")"
dotnet build MiniCombat.slnx -v q -nologo >/dev/null
export GAME_SERVER_HOST="${GAME_SERVER_HOST:-127.0.0.1}"
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
dotnet stubs/UnityPlayer/bin/Debug/net10.0/UnityPlayer.dll
