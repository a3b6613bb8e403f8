#!/bin/bash
# Starts 001_ReaderConfig against the card reader stand-in: builds both, serves cardreader as the
# serial port /dev/ttyUSB0 through socat (as root), and runs ReaderConfig through the serial
# event pump under Mono, on an Xvfb display when no DISPLAY is set. Choose /dev/ttyUSB0 in Port.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
root="$here/../.."
port="${CARD_READER_PORT:-/dev/ttyUSB0}"
mkdir -p "$here/bin"
gcc -O2 -o "$here/bin/cardreader" "$here/cardreader.c"
gcc -O2 -shared -fPIC -o "$here/bin/ioctlshim.so" "$here/ioctlshim.c" -ldl
dotnet build "$root/stubs/SerialEventPump/SerialEventPump.csproj" -o "$here/bin/app" -v q -nologo >/dev/null
socat "pty,raw,echo=0,link=$port" "EXEC:$here/bin/cardreader" &
socat_pid=$!
trap 'kill $socat_pid 2>/dev/null' EXIT
while [ ! -e "$port" ]; do sleep 0.1; done
run=(env LD_PRELOAD="$here/bin/ioctlshim.so" mono "$here/bin/app/SerialEventPump.exe")
if [ -z "$DISPLAY" ]; then xvfb-run -a "${run[@]}"; else "${run[@]}"; fi
