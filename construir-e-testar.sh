#!/usr/bin/env bash
# Instala o necessário (como root, numa máquina nova), compila as três partes e executa todos os testes.
set -euo pipefail
cd "$(dirname "$0")"

apt-get update -qq
DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete ca-certificates-mono libgdiplus \
  xvfb x11-utils xdotool trayer python3-aiosmtpd openssl curl >/dev/null

dotnet build BackEnd.slnx -nologo -v q
source stubs/iniciar.sh
dotnet test BackEnd.slnx --no-build -nologo
