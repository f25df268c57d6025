#!/usr/bin/env bash
# Stand-in for Windows' registration of a Bluetooth serial port, in a Mono registry folder:
# the SERIALCOMM value, the Bluetooth enumerator's PortName and Bluetooth_UniqueID, the paired
# device's Name, and the port's bit in the COM Name Arbiter's ComDB.
# Usage: register-port.sh REGISTRY_FOLDER PORT [DEVICE_NAME]    (PORT such as COM5)
set -eu
reg="$1/LocalMachine"; port="$2"; name="${3:-GaltaLorViator BT}"
num="${port#COM}"; addr=0016a4001122
put() {  # put KEY_FOLDER NAME TYPE VALUE: adds one value to that key's values.xml
  local dir="$reg/$1"; mkdir -p "$dir"
  [ -f "$dir/values.xml" ] || echo '<values>' > "$dir/values.xml"
  sed -i '/<\/values>/d' "$dir/values.xml"
  printf '<value name="%s" type="%s">%s</value>\n</values>\n' "$2" "$3" "$4" >> "$dir/values.xml"
}
put "hardware/devicemap/serialcomm" '\Device\BthModem0' string "$port"
put "system/currentcontrolset/enum/bthenum/{00001101-0000-1000-8000-00805f9b34fb}_localmfg&0000/8&0&0_${addr}_c00000000/device parameters" \
    PortName string "$port"
put "system/currentcontrolset/enum/bthenum/{00001101-0000-1000-8000-00805f9b34fb}_localmfg&0000/8&0&0_${addr}_c00000000/device parameters" \
    Bluetooth_UniqueID string "{00001101-0000-1000-8000-00805f9b34fb}#${addr^^}_C00000000"
put "system/currentcontrolset/services/bthport/parameters/devices/$addr" Name bytearray "$(printf '%s\0' "$name" | base64)"
comdb=$(python3 -c "import base64;b=bytearray(32);n=$num-1;b[n//8]|=1<<(n%8);print(base64.b64encode(b).decode())")
put "system/currentcontrolset/control/com name arbiter" ComDB bytearray "$comdb"
