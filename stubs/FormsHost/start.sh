#!/bin/bash
# Starts 002 in the console host stand-in (Host.cs) against the reader stand-in. The reader stand-in
# runs in the background, logs the commands it receives to $READER_LOG and scans each line written to
# the named pipe $READER_SCAN, for example: echo 4006381333931 > /tmp/reader-scan
set -e
here="$(cd "$(dirname "$0")" && pwd)"
root="$here/../.."
scan="${READER_SCAN:-/tmp/reader-scan}"
log="${READER_LOG:-/tmp/reader-standin.log}"
dotnet build "$root/stubs/ReaderStandIn/ReaderStandIn.csproj" -v q -nologo >/dev/null
dotnet build "$here/FormsHost.csproj" -v q -nologo >/dev/null
[ -p "$scan" ] || mkfifo "$scan"
# Opened for reading and writing, so the stand-in does not see the end of input between scans.
exec 3<>"$scan"
dotnet run --no-build --project "$root/stubs/ReaderStandIn/ReaderStandIn.csproj" <&3 >"$log" &
reader=$!
trap 'kill $reader 2>/dev/null' EXIT
dotnet run --no-build --project "$here/FormsHost.csproj"
