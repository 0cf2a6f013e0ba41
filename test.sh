#!/usr/bin/env bash
# Builds everything and runs every test on a virtual display.
set -e
cd "$(dirname "$0")"
xvfb-run -a dotnet test
