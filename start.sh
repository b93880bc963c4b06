#!/usr/bin/env bash
# Builds and starts ECU Logger under Mono, with the stand-ins of stubs/ on PATH.
# Without a display it runs in a virtual one (Xvfb).
set -u
cd "$(dirname "$0")"
dotnet build src/ECULogger.csproj -nologo -v q || exit 1
export PATH="$PWD/stubs:$PATH"
export MONO_IOMAP=all
cd src/bin/Debug/net48
if [ -n "${DISPLAY:-}" ]; then
    mono ECULogger.exe
else
    xvfb-run -a mono ECULogger.exe
fi
