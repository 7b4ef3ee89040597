#!/usr/bin/env bash
# ./run.sh start : installs what is missing, builds and starts the app on http://127.0.0.1:8080/
# ./run.sh test  : the same, then runs the tests and stops what it started
# ./run.sh stop  : stops the app and the SQL Server stand-in
set -e
cd "$(dirname "$0")"
ROOT=$PWD
RUNDIR=/tmp/zaltator
# cargamedet keeps loading photos in a folder beside the app's, named as its code names it (lower-cased, zaltator -> smartgram)
FOTOCARGA=$(echo "$ROOT/src/" | tr 'A-Z' 'a-z' | sed 's/zaltator/smartgram/g')fotocargame
SMTPCERT=/usr/local/share/ca-certificates/zaltator-smtp.crt

install() {
    local need=""
    for p in mono-complete mono-fastcgi-server4 nginx-light postgresql python3-aiosmtpd; do
        dpkg -s $p >/dev/null 2>&1 || need="$need $p"
    done
    if [ -n "$need" ]; then
        apt-get update -q
        DEBIAN_FRONTEND=noninteractive apt-get install -y -q $need
    fi
    (cd src && npm install --no-audit --no-fund --loglevel=error)
    # certificate of the local SMTP server, trusted by the machine (and Mono) for the app's STARTTLS
    if [ ! -f $SMTPCERT ]; then
        openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=127.0.0.1 -addext subjectAltName=IP:127.0.0.1,DNS:localhost \
            -keyout /etc/ssl/private/zaltator-smtp.key -out $SMTPCERT 2>/dev/null
        update-ca-certificates >/dev/null
    fi
}

build() {
    dotnet build src/Zaltator.csproj -v q -nologo
}

start() {
    install
    build
    mkdir -p $RUNDIR src/Logs src/Imagens src/Documentos "$FOTOCARGA"
    scripts/db.sh
    stop_web
    # mail: the SMTP server on 127.0.0.1:25 keeps every message in the maildir $RUNDIR/mail (user and password of the seed)
    rm -rf $RUNDIR/mail
    nohup scripts/smtp.py $RUNDIR/mail $SMTPCERT /etc/ssl/private/zaltator-smtp.key zaltator@localhost zaltator > $RUNDIR/smtp.log 2>&1 &
    echo $! > $RUNDIR/smtp.pid
    MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:$ROOT/src/ /socket=tcp:127.0.0.1:9000 \
        /logfile=$RUNDIR/fastcgi.log /printlog=true > $RUNDIR/mono.log 2>&1 &
    echo $! > $RUNDIR/mono.pid
    cat > $RUNDIR/nginx.conf <<CONF
worker_processes 1;
pid $RUNDIR/nginx.pid;
error_log $RUNDIR/nginx-error.log;
events {}
http {
    access_log off;
    client_max_body_size 50m;
    server {
        listen 127.0.0.1:8080;
        root $ROOT/src;
        location /smartgram/fotocargame/ {
            alias $FOTOCARGA/;
        }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_read_timeout 300;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
    nginx -c $RUNDIR/nginx.conf
    for i in $(seq 1 120); do
        [ "$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8080/login.aspx)" = 200 ] && break
        sleep 1
    done
    echo "Zaltator: http://127.0.0.1:8080/"
}

stop_web() {
    # each server is stopped and waited for, so that a start right after finds its port free
    for f in nginx mono smtp; do
        [ -f $RUNDIR/$f.pid ] || continue
        pid=$(cat $RUNDIR/$f.pid)
        kill $pid 2>/dev/null || true
        for i in $(seq 50); do kill -0 $pid 2>/dev/null || break; sleep 0.2; done
        rm -f $RUNDIR/$f.pid
    done
}

stop() {
    stop_web
    scripts/db.sh stop
}

case "$1" in
    start) start ;;
    stop) stop ;;
    test)
        start
        trap stop EXIT
        dotnet test tests/Zaltator.Tests.csproj -nologo
        ;;
    *) echo "uso: ./run.sh start|test|stop"; exit 1 ;;
esac
