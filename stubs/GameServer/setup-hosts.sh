#!/usr/bin/env bash
# The game server stand-in's one-time host setup (run as root, by .ci/run and the README):
# points game-api.example and cdn.example at this machine in /etc/hosts, makes a self-signed
# certificate for both names and adds it to the machine's trust store. Running it again changes
# nothing that is already in place.
set -euo pipefail

dir=/etc/gameserver-standin
names="game-api.example cdn.example"

for name in $names; do
    if ! grep -Eq "^[[:space:]]*127\.0\.0\.1[[:space:]].*\b${name//./\\.}\b" /etc/hosts; then
        echo "127.0.0.1 $name" >> /etc/hosts
    fi
done

mkdir -p "$dir"
if [ ! -s "$dir/cert.pem" ] || [ ! -s "$dir/key.pem" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 \
        -keyout "$dir/key.pem" -out "$dir/cert.pem" \
        -subj "/CN=game server stand-in" \
        -addext "subjectAltName=DNS:game-api.example,DNS:cdn.example" \
        -addext "basicConstraints=critical,CA:TRUE" \
        -addext "keyUsage=critical,digitalSignature,keyEncipherment,keyCertSign" \
        -addext "extendedKeyUsage=serverAuth" 2>/dev/null
    chmod 600 "$dir/key.pem"
fi

if ! cmp -s "$dir/cert.pem" /usr/local/share/ca-certificates/gameserver-standin.crt; then
    cp "$dir/cert.pem" /usr/local/share/ca-certificates/gameserver-standin.crt
    update-ca-certificates >/dev/null 2>&1
fi
