#!/usr/bin/env bash
# Starts the licence service (BrineTia.Licensing, "Buyout License Server") under mono-service in the background,
# with the entitlement server stand-in (stubs/LicenseServer) it is pointed at. Root is not needed:
# Mono's HKLM registry (MONO_REGISTRY_PATH) and the licence's data folder live in a folder of the
# user's own, $BUYOUT_LICENCE_HOME (default ~/.local/share/BrineTia/LicenseService).
# Usage: scripts/start-licence-service.sh [stop]
set -euo pipefail
cd "$(dirname "$0")/.."
home="${BUYOUT_LICENCE_HOME:-$HOME/.local/share/BrineTia/LicenseService}"
export MONO_REGISTRY_PATH="$home/registry"
lock="$home/service.lock"
standin_port=48990
if [ "${1:-}" = stop ]; then
    for pidfile in "$lock" "$home/standin.pid"; do
        if [ -f "$pidfile" ]; then kill "$(cat "$pidfile")" 2>/dev/null || true; rm -f "$pidfile"; fi
    done
    exit 0
fi
exe="$PWD/BrineTia.Licensing/bin/Debug/BrineTia.Licensing.exe"
[ -f "$exe" ] || dotnet build BrineTia.Licensing/BrineTia.Licensing.csproj -nologo -v q -clp:ErrorsOnly
# HKLM\Software\BrineTia\License: the service keeps Port and Key here; EntitlementUrl and DataFolder
# point it at the stand-in and at a folder the user may write.
key="$MONO_REGISTRY_PATH/LocalMachine/software/brinetia/license"
mkdir -p "$key" "$home/data"
if [ ! -f "$key/values.xml" ]; then
    cat > "$key/values.xml" <<XML
<values>
<value name="EntitlementUrl" type="string">http://127.0.0.1:$standin_port/Online/Entitlement</value>
<value name="DataFolder" type="string">$home/data</value>
</values>
XML
fi
if ! (exec 3<>"/dev/tcp/127.0.0.1/$standin_port") 2>/dev/null; then
    nohup python3 stubs/LicenseServer/entitlement_server.py "$standin_port" >/dev/null 2>&1 &
    echo $! > "$home/standin.pid"
fi
mono-service -l:"$lock" -d:"$home" "$exe"
echo "Licence service starting (port: HKLM\\Software\\BrineTia\\License Port, default 48980); stop it with: $0 stop"
