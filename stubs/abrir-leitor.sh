#!/usr/bin/env bash
# Abre o Leitor Biométrico como o sistema web faria: pede ao substituto do sistema Metadados um link
# metadados:// para a ação, a pessoa e o dedo dados e executa o LeitorBiometricoCore.exe com ele (Mono),
# com o substituto do leitor ControliD apontado para as digitais de exemplo.
# Uso: bash stubs/abrir-leitor.sh Cadastrar|Validar ID_DA_PESSOA [ID_DO_DEDO]
set -euo pipefail
raiz="$(cd "$(dirname "$0")/.." && pwd)"
[ -f "$raiz/002_Main/src/bin/Debug/net48/LeitorBiometricoCore.exe" ] || dotnet build "$raiz/002_Main/src" -v q -nologo
source "$raiz/stubs/iniciar.sh"
link=$(curl -s "https://localhost:5443/link?acao=$1&pessoa=$2&dedo=${3:-}&log=true")
echo "$link"
CIDBIO_DIGITAIS="${CIDBIO_DIGITAIS:-$raiz/stubs/ControliD/digitais}" mono "$raiz/002_Main/src/bin/Debug/net48/LeitorBiometricoCore.exe" "$link"
