#!/usr/bin/env bash
# Builds, installs what is missing and starts the services, then runs the tests.
set -eu
cd "$(dirname "$0")"
dotnet build tests/Cybevex.Router.Tests.csproj -nologo -v q
bash stubs/services.sh
cd tests/bin/Debug/net48
mono xunit.console.exe Cybevex.Router.Tests.dll -noappdomain -parallel none
