#!/usr/bin/env bash
# Builds every project and runs the tests under Mono in a virtual X display; the last line reads "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
dotnet build ZenleVio.sln -nologo -v q || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
mkdir -p TestResults
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/ZenleVio.Tests/bin/Debug/ZenleVio.Tests.dll \
    -parallel none -noshadow -xml TestResults/results.xml
status=$?
attr() { grep -o "<assembly [^>]*" TestResults/results.xml | grep -o " $1=\"[0-9]*\"" | grep -o "[0-9]*" || echo 0; }
if [ -f TestResults/results.xml ]; then
    echo "$(attr passed) passed, $(( $(attr failed) + $(attr errors) )) failed"
else
    echo "0 passed, 0 failed"
    status=1
fi
exit $status
