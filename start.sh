#!/usr/bin/env bash
# Builds the back end and serves it at http://127.0.0.1:8080/ until stopped (Ctrl+C): the syndication
# service stand-in with the sample folders, fastcgi-mono-server4 with web/, and nginx in front of it.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete mono-fastcgi-server4 nginx-light
fi

dotnet build Feedsource.slnx
mkdir -p run
trap 'kill $(jobs -p) 2>/dev/null' EXIT

mono stubs/SyndicationService/bin/Debug/net48/SyndicationService.exe stubs/SyndicationService/folders.xml &
fastcgi-mono-server4 /applications=/:"$PWD/web/" /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD/" -c conf/nginx.conf -e run/nginx-error.log &
wait -n
