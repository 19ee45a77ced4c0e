#!/usr/bin/env bash
# Cria uma autoridade certificadora local e um certificado de servidor (localhost, 127.0.0.1, api.sendgrid.com)
# para os substitutos HTTPS de stubs/, e faz o sistema (e o Mono, por ca-certificates-mono) confiar nela.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p certificados
cd certificados

if [ ! -f servidor.pem ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.pem -days 3650 -subj "/CN=Back end - CA local de testes" 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -keyout servidor.key -out servidor.csr -subj "/CN=localhost" 2>/dev/null
  printf 'subjectAltName=DNS:localhost,IP:127.0.0.1,DNS:api.sendgrid.com\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\n' > extensoes.cnf
  openssl x509 -req -in servidor.csr -CA ca.pem -CAkey ca.key -CAcreateserial -out servidor.pem -days 825 -extfile extensoes.cnf 2>/dev/null
fi

if ! cmp -s ca.pem /usr/local/share/ca-certificates/backend-ca-local.crt; then
  cp ca.pem /usr/local/share/ca-certificates/backend-ca-local.crt
  update-ca-certificates >/dev/null 2>&1
  # O gancho do ca-certificates-mono só acrescenta certificados novos; uma CA refeita com o mesmo nome vai por cert-sync.
  if command -v cert-sync >/dev/null; then cert-sync --quiet /etc/ssl/certs/ca-certificates.crt; fi
fi
