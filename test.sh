#!/usr/bin/env bash
# Builds the solution and runs every test. Installs Azurite (the Azure Storage emulator the
# photo tests upload to) into .tools/ first when it is not there yet.
set -euo pipefail
cd "$(dirname "$0")"
if [ ! -f .tools/node_modules/azurite/package.json ]; then
    npm install --silent --no-audit --no-fund --prefix .tools azurite@3.37.0
fi
dotnet test ValviRel.sln "$@"
