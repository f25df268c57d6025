#!/usr/bin/env bash
# Builds everything and runs every test: the libraries and the program under Mono (net48),
# and HART's serial exchange against the modem stand-in on .NET (net10.0).
set -euo pipefail
cd "$(dirname "$0")"
[ -n "${DISPLAY:-}" ] || exec xvfb-run -a -s "-screen 0 1280x1024x24" "$0" "$@"
make -s -C stubs
dotnet build ViatorCheck.slnx -nologo -v q
export MONO_IOMAP=all LD_PRELOAD="$PWD/stubs/serial/libmodemlines.so"
dotnet test ViatorCheck.slnx --no-build -nologo
