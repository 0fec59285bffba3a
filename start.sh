#!/usr/bin/env bash
# Builds WeddingMgntWCF and (re)starts it: Mono's FastCGI ASP.NET host on src/ behind nginx on
# 127.0.0.1:8080. Run-time files (logs, uploads) go to run/.
set -e
cd "$(dirname "$0")"
PACKAGES="mono-devel mono-fastcgi-server4 nginx-light"
if ! dpkg -s $PACKAGES >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $PACKAGES
fi

dotnet build src

mkdir -p run/upload/MyFile
for pid in run/nginx.pid run/mono.pid; do
    [ -f $pid ] && kill "$(cat $pid)" 2>/dev/null && while kill -0 "$(cat $pid)" 2>/dev/null; do sleep 0.2; done
done
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 >run/mono.log 2>&1 &
echo $! >run/mono.pid
nginx -p "$PWD/run/" -c "$PWD/stubs/nginx.conf"

for i in $(seq 60); do
    curl -sf -o /dev/null http://127.0.0.1:8080/wcfNewFileUpload.svc && break
    sleep 1
done
echo "WeddingMgntWCF answers at http://127.0.0.1:8080/"
