#!/usr/bin/env bash
# Builds, installs what is missing, starts the services and serves the example page.
set -eu
cd "$(dirname "$0")"
dotnet build src/Cybevex.Router.csproj -nologo -v q
bash stubs/services.sh
echo "The example page: http://127.0.0.1:8081/Default.aspx"
