#!/bin/sh
# Builds Liquid Notify, starts the calendar feed stand-in (stubs/feed.py) with a calendar file
# and runs the program under Mono through it: ./start.sh [calendar.xml] [port]
CALENDAR=$(realpath "${1:-$(dirname "$0")/example/calendar.xml}")
cd "$(dirname "$0")"
PORT=${2:-8089}
dotnet build src -v q -nologo || exit 1
python3 stubs/feed.py "$PORT" "$CALENDAR" &
FEED=$!
trap 'kill $FEED' EXIT
MONO_IOMAP=all http_proxy=http://127.0.0.1:$PORT mono src/bin/Debug/net48/LiquidNotify.exe
