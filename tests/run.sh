#!/bin/sh
# Builds the library and runs all its tests: the mail servers' script installs what is missing
# and starts them, then dotnet test runs.
set -e
cd "$(dirname "$0")/.."
bash tests/mailhost/start.sh
dotnet test tests/Garvalia.Tests
