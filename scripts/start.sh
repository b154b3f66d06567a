#!/usr/bin/env bash
# Starts the program on http://127.0.0.1:5000, after the local hosts it needs.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
"$root/scripts/services.sh"
pylib=$(ls /usr/lib/*/libpython3.11.so.1.0 | head -n 1)
export PythonDll__DllPathDev="$pylib" PythonDll__DllPathProd="$pylib"
cd "$root/001_GarsaLia"
exec dotnet run --urls http://127.0.0.1:5000
