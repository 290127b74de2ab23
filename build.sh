#!/usr/bin/env bash
# Builds everything in the build (native stand-ins, then the solution) and runs all tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
if [ -f stubs/native/Makefile ]; then make -s -C stubs/native; fi
dotnet build Garvelix.sln -nologo -v q
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
export MONO_IOMAP=all
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Debug/net48/Tests.dll "$@"
