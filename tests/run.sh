#!/usr/bin/env bash
# Builds everything and runs all tests under Mono. DISPLAY must name an X server (Xvfb).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build BririNo.slnx -nologo -v q
runner=${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe
timeout -k 5 900 mono --debug "$runner" tests/Report.Tests/bin/Debug/net48/Report.Tests.dll -parallel none
