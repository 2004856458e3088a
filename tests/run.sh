#!/usr/bin/env bash
# Builds everything, starts ReportService on its host and runs all tests under Mono.
# DISPLAY must name an X server (Xvfb). The tests run with a fresh HOME, so they never touch
# the user's settings.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build BririNo.slnx -nologo -v q
runner=${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe
home=$(mktemp -d)
export RUN_DIR=$home/reportservice PORT=${PORT:-18080}
export REPORTSERVICE_URL=http://127.0.0.1:$PORT/ReportService.asmx
trap 'bash host/service.sh stop; rm -rf "$home"' EXIT
bash host/service.sh start
HOME=$home timeout -k 5 900 mono --debug "$runner" tests/Report.Tests/bin/Debug/net48/Report.Tests.dll -parallel none -noshadow
