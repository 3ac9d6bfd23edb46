# Stand-in for the user's printer (sourced by scripts/services.sh): a CUPS queue "BuyOutPrinter", made the
# default, that takes the PostScript Mono's printing sends and writes it to /dev/null. Mono prints and
# previews only with a valid printer, so reports and documents need one. CUPS is the Debian packages
# cups-daemon and cups-client; a scheduler already running is used, else one is started and stopped here.

_prn_start() {
    command -v cupsd >/dev/null || { echo "services: CUPS is not installed (Debian packages cups-daemon, cups-client)" >&2; return 1; }
    if ! lpstat -r 2>/dev/null | grep -q "is running"; then
        /usr/sbin/cupsd -f >"$BUYOUT_SERVICES_DIR/cupsd.log" 2>&1 &
        echo $! >"$BUYOUT_SERVICES_DIR/cupsd.pid"
        local i
        for i in $(seq 1 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.1; done
    fi
    if ! lpstat -p BuyOutPrinter >/dev/null 2>&1; then
        lpadmin -p BuyOutPrinter -E -v file:///dev/null -P "$(dirname "${BASH_SOURCE[0]}")/standin.ppd" 2>/dev/null || return 1
    fi
    lpadmin -d BuyOutPrinter
}

_prn_stop() {
    _svc_stop_pid cupsd
}
