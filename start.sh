#!/usr/bin/env bash
# Starts the configurator with its stand-ins: the device stand-in serves modules 1:8U-IP, 2:8U,
# 3:4TO-H and 4:2D1B on Modbus TCP (127.0.0.1:1502), Modbus RTU and BACnet MS/TP (each over its own
# socat pty pair, with the pty shim preloaded), BACnet/IP (devices at 127.0.0.2.., port 47808, each
# also on Modbus TCP at its own address, port 1502) and USB (module 4); the update-server stand-in
# answers for updates.example through a hosts line kept for the run. The link settings of this run
# are pre-set in a user.config under a temporary HOME; the program's own defaults are untouched.
# Under Xvfb when there is no display.
set -euo pipefail
cd "$(dirname "$0")"

dotnet build MixConfigurator.slnx -c Debug -v q -nologo >/dev/null
gcc -shared -fPIC -O2 -o stubs/serial/ptyioctl.so stubs/serial/ptyioctl.c -ldl
export LD_PRELOAD=$PWD/stubs/serial/ptyioctl.so MONO_IOMAP=all

run=$(mktemp -d)
pids=()
cleanup() {
  for pid in "${pids[@]}"; do kill "$pid" 2>/dev/null || true; done
  sed -i "/# mixconfigurator-run $$\$/d" /etc/hosts 2>/dev/null || true
  rm -rf "$run"
}
trap cleanup EXIT

# The update server's host names point at the update-server stand-in for this run (needs root).
if echo "127.0.0.1 updates.example test.updates.example # mixconfigurator-run $$" >> /etc/hosts 2>/dev/null; then
  python3 stubs/updates/serve.py --port 80 >/dev/null & pids+=($!)
fi

socat pty,raw,echo=0,link="$run/rtu-A" pty,raw,echo=0,link="$run/rtu-B" & pids+=($!)
socat pty,raw,echo=0,link="$run/mstp-A" pty,raw,echo=0,link="$run/mstp-B" & pids+=($!)
for _ in $(seq 50); do [ -e "$run/rtu-B" ] && [ -e "$run/mstp-B" ] && break; sleep 0.1; done

mono stubs/devices/bin/Debug/net48/DeviceStandIn.exe 1:8U-IP 2:8U 3:4TO-H 4:2D1B \
  --tcp 127.0.0.1:1502 --rtu "$run/rtu-B" --mstp "$run/mstp-B" --bacnet-ip 127.0.0.2:47808:1502 \
  --usb "$run/usb:4" </dev/null & pids+=($!)

# Mono keeps user settings in ~/.local/share/<Company>/<exe>_Url_<sha1 of the exe's file URL>/.
exe=$PWD/src/bin/Debug/net48/MixConfigurator.exe
export HOME=$run/home XDG_DATA_HOME=$run/home/.local/share USBHID_DEVICE=$run/usb
config=$XDG_DATA_HOME/eldaLio/MixConfigurator.exe_Url_$(printf 'file://%s' "$exe" | sha1sum | cut -d' ' -f1)
mkdir -p "$config"
setting() { printf '  <setting name="%s" serializeAs="String"><value>%s</value></setting>\n' "$1" "$2"; }
{
  echo '<?xml version="1.0" encoding="utf-8"?>'
  echo '<configuration><configSections><sectionGroup name="userSettings" type="System.Configuration.UserSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089">'
  echo '<section name="MixConfigurator.Properties.Settings" type="System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" requirePermission="false" />'
  echo '</sectionGroup></configSections><userSettings><MixConfigurator.Properties.Settings>'
  setting ModbusRsComPort "$run/rtu-A"
  setting BacnetMstpComPort "$run/mstp-A"
  setting ModbusIpAddress 127.0.0.1
  setting ModbusIpPort 1502
  echo '</MixConfigurator.Properties.Settings></userSettings></configuration>'
} > "$config/user.config"

if [ -n "${DISPLAY:-}" ]; then
  mono "$exe"
else
  xvfb-run -a mono "$exe"
fi
