#!/bin/sh
# Stand-in voicemail server: makes its self-signed https certificate in DIR (server.crt, server.key) unless
# it is there, and trusts it for Mono's HttpWebRequest (cert-sync --user: Mono's per-user trust stores
# under ~/.config/.mono). Usage: cert.sh DIR
# Names: localhost, ::1, 127.0.0.1, and "[": for https://[::1]:PORT/ Mono checks the name against the
# Host header cut at its first ':', i.e. "[".
set -e
dir=${1:?usage: cert.sh DIR}
mkdir -p "$dir"
if [ ! -f "$dir/server.crt" ] || [ ! -f "$dir/server.key" ]; then
    # A subject of its own per certificate (Mono's store files are named by subject hash).
    openssl req -x509 -newkey rsa:2048 -nodes -sha256 -days 3650 \
        -subj "/CN=localhost/O=Voicemail server stand-in/serialNumber=$(date +%s)" \
        -addext "subjectAltName=DNS:localhost,DNS:[,IP:::1,IP:127.0.0.1" \
        -addext "basicConstraints=critical,CA:TRUE" \
        -addext "keyUsage=critical,digitalSignature,keyEncipherment,keyCertSign" \
        -addext "extendedKeyUsage=serverAuth" \
        -keyout "$dir/server.key" -out "$dir/server.crt" 2>/dev/null
fi
cert-sync --quiet --user "$dir/server.crt"
