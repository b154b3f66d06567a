#!/usr/bin/env bash
# Builds and runs the tests, after the local hosts they need.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
"$root/scripts/services.sh"
pylib=$(ls /usr/lib/*/libpython3.11.so.1.0 | head -n 1)
export PythonDll__DllPathDev="$pylib" PythonDll__DllPathProd="$pylib"
cd "$root"
dotnet test tests/GarsaLia.Tests/GarsaLia.Tests.csproj "$@"
