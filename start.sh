#!/usr/bin/env bash
# Builds WeddingMgntWCF and (re)starts it: PostgreSQL (database weddingmgnt, schema loaded on each
# start), Mono's FastCGI ASP.NET host on src/ behind nginx on 127.0.0.1:8080.
# The host's logs, UploadFile's files, mail and the SMS log go to run/; the services write their own
# log (Wedding.log) and the images they store under src/.
set -e
cd "$(dirname "$0")"
PACKAGES="mono-devel mono-fastcgi-server4 nginx-light postgresql"
if ! dpkg -s $PACKAGES >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $PACKAGES
fi

dotnet build src

service postgresql start
runuser -u postgres -- psql -q -c "DO \$\$ BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'weddingmgnt') THEN CREATE ROLE weddingmgnt LOGIN PASSWORD 'weddingmgnt'; END IF; END \$\$"
runuser -u postgres -- psql -tAc "SELECT 1 FROM pg_database WHERE datname = 'weddingmgnt'" | grep -q 1 || runuser -u postgres -- createdb -O weddingmgnt weddingmgnt
PGPASSWORD=weddingmgnt psql -q -h 127.0.0.1 -U weddingmgnt -d weddingmgnt -v ON_ERROR_STOP=1 -f src/Database/WeddingMgnt.sql

mkdir -p run/upload/MyFile run/mail
for pidfile in run/nginx.pid run/mono.pid; do
    pid=$(cat $pidfile 2>/dev/null) && kill $pid 2>/dev/null && while kill -0 $pid 2>/dev/null; do sleep 0.2; done
done
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 >run/mono.log 2>&1 &
echo $! >run/mono.pid
nginx -p "$PWD/run/" -c "$PWD/stubs/nginx.conf"

for i in $(seq 60); do
    curl -sf -o /dev/null http://127.0.0.1:8080/wcfNewFileUpload.svc && echo "WeddingMgntWCF answers at http://127.0.0.1:8080/" && exit 0
    sleep 1
done
echo "WeddingMgntWCF did not start: see run/mono.log" >&2
exit 1
