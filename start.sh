#!/usr/bin/env bash
# Starts the back-end replacement on 127.0.0.1 and the app on the device (the phone console).
# usage: bash start.sh [DATA_DIR]   (a fresh data folder unless one is given; BARBERBOOKING_PORT, default 5080)
set -euo pipefail
cd "$(dirname "$0")"
port="${BARBERBOOKING_PORT:-5080}"
dotnet build -v q -nologo stubs/Server/Server.csproj >/dev/null
dotnet build -v q -nologo stubs/Android/Device/Device.csproj >/dev/null
dotnet build -v q -nologo 005_barberbooking/barberbooking.Android.csproj >/dev/null
dotnet stubs/Server/bin/Debug/net10.0/BarberBooking.Server.dll --port "$port" > server.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until curl -s "http://127.0.0.1:$port/home/versione" >/dev/null; do sleep 0.2; done
echo "(server on 127.0.0.1:$port, its SMS and e-mails in server.log)"
export BARBERBOOKING_URL="http://127.0.0.1:$port/"
dotnet stubs/Android/Device/bin/Debug/net10.0/BarberBooking.Device.dll \
  005_barberbooking/bin/Debug/net10.0/barberbooking.Android.dll ${1:+--data "$1"} --locale it-IT
