#!/usr/bin/env bash
# Builds everything and runs the tests under Mono with xunit's console runner, inside a virtual
# display. Installs Mono, Xvfb and libgdiplus first where they are missing.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! dpkg -s libgdiplus >/dev/null 2>&1; then
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel xvfb xauth libgdiplus >/dev/null
fi
dotnet build ObneLia.slnx -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
xvfb-run -a mono "$runner" tests/ObneLia.Tests/bin/Debug/net48/ObneLia.Tests.dll -noshadow -parallel none
