#!/usr/bin/env bash
# Installs what is missing and starts the local hosts if they are not running: PostgreSQL, the
# S3 stand-in (s3rver), the SMTP stand-in (aiosmtpd) and the Stripe stand-in. Logs go to
# /tmp/garsalia; the SMTP stand-in prints each mail to /tmp/garsalia/smtp.log.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
logs=/tmp/garsalia
mkdir -p "$logs"
sudo_cmd=""
as_postgres="runuser -u postgres --"
if [ "$(id -u)" != 0 ]; then
    sudo_cmd="sudo"
    as_postgres="sudo -u postgres"
fi

missing=""
for pkg in postgresql python3-fitz libpython3.11 python3-aiosmtpd; do
    dpkg -s "$pkg" >/dev/null 2>&1 || missing="$missing $pkg"
done
if [ -n "$missing" ]; then
    $sudo_cmd apt-get update -q
    DEBIAN_FRONTEND=noninteractive $sudo_cmd apt-get install -y -q $missing
fi
if [ ! -d "$root/stubs/node_modules/s3rver" ]; then
    (cd "$root/stubs" && npm ci --no-audit --no-fund)
fi

listening() {
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null
}

wait_for() {
    for _ in $(seq 1 60); do
        listening "$1" && return 0
        sleep 0.5
    done
    echo "nothing answers on port $1" >&2
    return 1
}

if ! listening 5432; then
    $sudo_cmd pg_ctlcluster 15 main start
    wait_for 5432
fi
$as_postgres psql -q -tc "SELECT 1 FROM pg_roles WHERE rolname = 'garsalia'" | grep -q 1 \
    || $as_postgres psql -q -c "CREATE ROLE garsalia LOGIN CREATEDB PASSWORD 'garsalia'"
$as_postgres psql -q -tc "SELECT 1 FROM pg_database WHERE datname = 'garsalia'" | grep -q 1 \
    || $as_postgres psql -q -c "CREATE DATABASE garsalia OWNER garsalia"

if ! listening 4568; then
    mkdir -p "$root/.data/s3"
    nohup node "$root/stubs/node_modules/s3rver/bin/s3rver.js" --address 127.0.0.1 --port 4568 \
        --directory "$root/.data/s3" --configure-bucket garsalia-bucket >"$logs/s3rver.log" 2>&1 &
    wait_for 4568
fi
if ! listening 2525; then
    nohup /usr/bin/python3 -u -m aiosmtpd -n -l 127.0.0.1:2525 >>"$logs/smtp.log" 2>&1 &
    wait_for 2525
fi
if ! listening 12111; then
    nohup node "$root/stubs/stripe/server.js" 12111 >"$logs/stripe.log" 2>&1 &
    wait_for 12111
fi
