#!/usr/bin/env bash
# Builds everything and runs every test on a virtual display, with a serial line (stubs/serial-line) whose
# two ends the tests find in SERIAL_A and SERIAL_B, and the jsmin stand-in on PATH.
set -e
cd "$(dirname "$0")"
line=$(mktemp -d)
stubs/serial-line/line.sh "$line/A" "$line/B" &
trap 'kill $!; rm -rf "$line"' EXIT
while [ ! -e "$line/B" ]; do sleep 0.1; done
export SERIAL_A="$line/A" SERIAL_B="$line/B" LD_PRELOAD="$PWD/stubs/serial-line/libptyioctl.so" PATH="$PWD/stubs/jsmin:$PATH"
xvfb-run -a dotnet test
