#!/usr/bin/env bash
# Starts the game: builds it, starts the game server stand-in in the background unless one already
# answers, then runs the player in the foreground; a server started here stops when the player ends.
# Arguments go to the server (--Setting value).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Game.slnx -nologo -v q -clp:ErrorsOnly >&2
if ! (exec 3<>/dev/tcp/127.0.0.1/9999) 2>/dev/null; then
    dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$@" >&2 &
    server=$!
    trap 'kill $server 2>/dev/null' EXIT
    until (exec 3<>/dev/tcp/127.0.0.1/9999) 2>/dev/null; do
        kill -0 $server
        sleep 0.5
    done
fi
dotnet stubs/Player/bin/Debug/net10.0/Player.dll
