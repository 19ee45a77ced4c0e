#!/usr/bin/env bash
# Inicia, se ainda não estiverem no ar, os substitutos de stubs/, a tela virtual (Xvfb) onde não há tela e a bandeja do sistema.
# Use com "source stubs/iniciar.sh": exporta DISPLAY para os comandos seguintes.
raiz="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"

bash "$raiz/stubs/certificados.sh"

if [ -z "${DISPLAY:-}" ]; then
  export DISPLAY=:99
  if ! xdpyinfo -display "$DISPLAY" >/dev/null 2>&1; then
    (Xvfb "$DISPLAY" -screen 0 1024x768x24 >/dev/null 2>&1 &)
  fi
fi

# Bandeja do sistema (trayer do Debian), como numa área de trabalho, se nenhuma estiver no ar nessa tela.
bandeja() {
  /usr/bin/python3 -c 'import ctypes as c; x = c.CDLL("libX11.so.6"); x.XOpenDisplay.restype = c.c_void_p
x.XInternAtom.argtypes = [c.c_void_p, c.c_char_p, c.c_int]; x.XGetSelectionOwner.argtypes = [c.c_void_p, c.c_ulong]
d = x.XOpenDisplay(None); exit(0 if d and x.XGetSelectionOwner(d, x.XInternAtom(d, b"_NET_SYSTEM_TRAY_S0", 0)) else 1)'
}
for _ in $(seq 1 20); do xdpyinfo -display "$DISPLAY" >/dev/null 2>&1 && break; sleep 0.5; done
if ! bandeja; then
  (trayer --edge top --align right --widthtype pixel --width 120 --height 32 >/dev/null 2>&1 &)
  for _ in $(seq 1 20); do bandeja && break; sleep 0.25; done
fi

# Servidor SMTP real (aiosmtpd do Debian) que guarda as mensagens em /tmp/backend-maildir; recusa mensagens acima de 1 MB.
if ! (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null; then
  nohup /usr/bin/python3 -m aiosmtpd -n -s 1000000 -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox /tmp/backend-maildir >/tmp/aiosmtpd-backend.log 2>&1 &
fi

if ! curl -s -o /dev/null https://localhost:5443/estado; then
  [ -f "$raiz/stubs/Servidores/bin/Debug/net10.0/Servidores.dll" ] || dotnet build "$raiz/stubs/Servidores" -v q -nologo >/dev/null
  nohup dotnet "$raiz/stubs/Servidores/bin/Debug/net10.0/Servidores.dll" >/tmp/servidores-backend.log 2>&1 &
fi

for _ in $(seq 1 60); do
  curl -s -o /dev/null https://localhost:5443/estado && (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null \
    && (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null && (exec 3<>/dev/tcp/127.0.0.1/5447) 2>/dev/null && xdpyinfo -display "$DISPLAY" >/dev/null 2>&1 && break
  sleep 0.5
done
