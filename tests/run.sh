#!/bin/sh
# Builds the library and runs all its tests: installs what is missing, then runs dotnet test.
set -e
cd "$(dirname "$0")/.."
missing=""
for p in mono-devel libmono-i18n4.0-all; do
	dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
bash tests/mailhost/start.sh
dotnet test tests/Garvalia.Tests
