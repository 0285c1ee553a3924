#!/bin/bash
# usage: ./run.sh [replies file]
# Starts the server stand-in (127.0.0.1:7100, replies from the file given, else stubs/Server/replies.txt; the login
# notice of stubs/Server/www on http://127.0.0.1:7180, the port that globesetup's 公告链接 names) and the game (the
# player stand-in, reading click/type/wait/show/quit from standard input); stops the server when the game ends.
cd "$(dirname "$0")"
for p in stubs/Server stubs/Player; do
    out=$(dotnet build "$p" -nologo -v q 2>&1) || { echo "$out"; exit 1; }
done
dotnet stubs/Server/bin/Debug/net10.0/Server.dll 7100 "${1:-stubs/Server/replies.txt}" 7180 &
server=$!
trap 'kill $server' EXIT
until (: > /dev/tcp/127.0.0.1/7100) 2> /dev/null; do sleep 0.2; done
dotnet stubs/Player/bin/Debug/net10.0/Player.dll Resources
