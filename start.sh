#!/usr/bin/env bash
# Builds and starts ECU Logger under Mono, with the stand-ins of stubs/ on PATH: the comm-server
# stand-in (stubs/CommServer) runs in this terminal and takes its console commands here
# ("ecu off", "ecu on", "interface off", "interface on"); closing the program's window ends both.
# Without a display the program runs in a virtual one (Xvfb).
set -u
cd "$(dirname "$0")"
dotnet build src/ECULogger.csproj -nologo -v q || exit 1
dotnet build stubs/CommServer/CommServer.csproj -nologo -v q || exit 1
export PATH="$PWD/stubs:$PATH"
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then run=""; else run="xvfb-run -a"; fi
# the program runs in the background; when its window closes, it ends the whole group
(cd src/bin/Debug/net48 && $run mono ECULogger.exe; kill 0) &
# the stand-in runs in the foreground, so its console reads this terminal
mono stubs/CommServer/bin/Debug/net48/CommServer.exe
