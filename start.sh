#!/usr/bin/env bash
# Builds and starts VIATORCheck under Mono, with the stand-ins of stubs/ in place of the
# Bluetooth modem, the port registration, the port-pair driver's setup program and the filter
# program, in a fresh run folder (RUN_DIR, default ./run). Xvfb is used where there is no display.
set -euo pipefail
root="$(cd "$(dirname "$0")" && pwd)"
[ -n "${DISPLAY:-}" ] || exec xvfb-run -a -s "-screen 0 1280x1024x24" "$0" "$@"
make -s -C "$root/stubs"
dotnet build "$root/ViatorCheck.slnx" -nologo -v q

run="${RUN_DIR:-$root/run}"
rm -rf "$run" && mkdir -p "$run/programfiles/com0com"
cp "$root/stubs/com0com/bin/Debug/net48/setupc.exe" "$run/programfiles/com0com/"
shim="$root/stubs/serial/libmodemlines.so"

# Windows' registration of the Bluetooth port COM5, the filter program's folder as App Location,
# and with VIATOR_DEBUG set, Debug Enabled as True for the debug controls.
"$root/stubs/register-port.sh" "$run/registry" COM5
filter="$run/registry/LocalMachine/software/galtalor/com filter"
mkdir -p "$filter/com ports/mapping"
{ printf '<values>\n<value name="App Location" type="string">%s/</value>\n' "$root/stubs/filter/bin/Debug/net48"
  [ -z "${VIATOR_DEBUG:-}" ] || printf '<value name="Debug Enabled" type="string">True</value>\n'
  printf '</values>\n'; } > "$filter/values.xml"

# The serial cable: the program's end is COM5 in the run folder, the modem stand-in is on the other.
"$root/stubs/serial/pair.sh" "$run/COM5" "$run/DEVICE" & pair=$!
trap 'kill $pair ${modem:-} 2>/dev/null || true' EXIT
for _ in $(seq 50); do [ -e "$run/DEVICE" ] && break; sleep 0.1; done
LD_PRELOAD="$shim" dotnet "$root/stubs/modem/bin/Debug/net10.0/Modem.dll" "$run/DEVICE" > "$run/modem.log" & modem=$!

# A printer for the mapping box's Print: Debian's cups-pdf writes a PDF into ~/PDF.
if [ "$(id -u)" = 0 ] && command -v cupsd >/dev/null && [ -e /usr/lib/cups/backend/cups-pdf ]; then
  pgrep -x cupsd >/dev/null || { cupsd; sleep 1; }
  lpadmin -p PDF -v cups-pdf:/ -E -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null || true
fi

cd "$run"
ProgramFiles="$run/programfiles" MONO_REGISTRY_PATH="$run/registry" MONO_IOMAP=all LD_PRELOAD="$shim" \
  mono "$root/ViatorCheckBT/bin/Debug/net48/ViatorCheckBT.exe"
