#!/bin/bash
# Installs the stand-in MongoDB server's packages, starts it, builds and runs the tests, then stops it.
set -e
cd "$(dirname "$0")"
(cd stubs && MONGOMS_DISABLE_POSTINSTALL=1 npm ci --ignore-scripts --no-audit --no-fund)
node stubs/server.mjs &
server=$!
trap 'kill $server' EXIT
for i in $(seq 100); do
  (exec 3<>/dev/tcp/127.0.0.1/27017) 2>/dev/null && break
  sleep 0.2
done
dotnet test tests
