#!/usr/bin/env bash
# Stand-in for a serial cable: builds libptyioctl.so beside this script (preload it with LD_PRELOAD into the
# process that opens a port), then links two pseudo-terminals at the paths A and B with socat, so that
# what is written to one is read from the other. It runs until it is stopped.
# usage: line.sh A B
set -e
here=$(cd "$(dirname "$0")" && pwd)
gcc -shared -fPIC -o "$here/libptyioctl.so" "$here/ptyioctl.c" -ldl
exec socat pty,raw,echo=0,link="$1" pty,raw,echo=0,link="$2"
