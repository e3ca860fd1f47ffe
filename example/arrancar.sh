#!/usr/bin/env bash
# Arranque: el servidor sustituto en un puerto libre y el reproductor del ejemplo contra el.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/Servidor/Servidor.csproj -v q -nologo >/dev/null
dotnet build example/Ejemplo.csproj -v q -nologo >/dev/null
salida=$(mktemp)
dotnet stubs/Servidor/bin/Debug/net10.0/Servidor.dll 0 >"$salida" 2>&1 &
servidor=$!
trap 'kill $servidor 2>/dev/null' EXIT
for _ in $(seq 1 100); do
  direccion=$(grep -oE "http://127\.0\.0\.1:[0-9]+/" "$salida" | head -1 || true)
  [ -n "$direccion" ] && break
  sleep 0.1
done
dotnet example/bin/Debug/net10.0/Ejemplo.dll "$direccion"
