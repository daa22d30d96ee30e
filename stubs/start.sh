#!/bin/bash
# Builds Calveria-DCP and the panel stand-in, starts the stand-in on 127.0.0.1:5021 and the program
# with its serial port COM1 pointed at it. Arguments are handed to the panel stand-in
# (e.g. --type 3 --gens 2 --sid 5). Under Xvfb, a window manager (openbox) is started if present.
# Help pages open in the desktop's browser (xdg-open) unless MONO_HELP_VIEWER names another viewer.
set -e
cd "$(dirname "$0")/.."
dotnet build src/Calveria.csproj -v q -nologo >/dev/null
dotnet build stubs/panel/panel.csproj -v q -nologo >/dev/null
mono stubs/panel/bin/Debug/net48/panel.exe --port 5021 "$@" &
PANEL=$!
trap 'kill $PANEL 2>/dev/null' EXIT
command -v openbox >/dev/null 2>&1 && { openbox >/dev/null 2>&1 & }
export COM1=127.0.0.1:5021
export MONO_HELP_VIEWER=${MONO_HELP_VIEWER:-xdg-open}
mono src/bin/Debug/net48/Calveria.exe
