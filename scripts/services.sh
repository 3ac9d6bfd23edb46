# Starts or stops the stand-ins BuyOut needs on this machine (see README, "Stand-ins").
#   source scripts/services.sh start   # PostgreSQL, the SQL Server stand-in on 127.0.0.1:1433, Windows sign-in (MONO_CONFIG)
#   source scripts/services.sh stop
# Sourced, so that MONO_CONFIG stays set in the calling shell. Runtime files (PostgreSQL cluster,
# logs, the sign-in library and Mono config) live in BUYOUT_SERVICES_DIR, a temporary folder.

_svc_root="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
export BUYOUT_SERVICES_DIR="${BUYOUT_SERVICES_DIR:-${TMPDIR:-/tmp}/buyout-services-$(id -u)}"
export BUYOUT_PG_PORT="${BUYOUT_PG_PORT:-54329}"
_svc_sql_port="${BUYOUT_SQLSERVER_PORT:-1433}"
# Password of the SQL Server stand-in's "sa" login (SQL Server authentication).
export SQLSERVER_SA_PASSWORD="${SQLSERVER_SA_PASSWORD:-StandIn-sa-1}"

_svc_pg_bin() { ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -1; }

# Runs a PostgreSQL tool as the cluster's owner: root hands the cluster to the postgres user.
_svc_as_owner() {
    if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

_svc_start_postgres() {
    local bin dir="$BUYOUT_SERVICES_DIR/pg"
    bin="$(_svc_pg_bin)"
    [ -n "$bin" ] || { echo "services: PostgreSQL is not installed (Debian package postgresql)" >&2; return 1; }
    mkdir -p "$BUYOUT_SERVICES_DIR"
    [ "$(id -u)" = 0 ] && chown postgres "$BUYOUT_SERVICES_DIR"
    if [ ! -f "$dir/PG_VERSION" ]; then
        # ICU orders text as SQL Server does (a A b B), without regard to case first.
        _svc_as_owner "$bin/initdb" -D "$dir" -A trust -U postgres -E UTF8 --locale=C.UTF-8 --locale-provider=icu --icu-locale=en-US \
            --no-sync >"$BUYOUT_SERVICES_DIR/initdb.log" 2>&1 ||
        _svc_as_owner "$bin/initdb" -D "$dir" -A trust -U postgres -E UTF8 --locale=C.UTF-8 --no-sync >"$BUYOUT_SERVICES_DIR/initdb.log" 2>&1 ||
            { cat "$BUYOUT_SERVICES_DIR/initdb.log" >&2; return 1; }
        # Sockets trust the local owner; TCP checks passwords (SQL Server logins with a password).
        printf 'local all all trust\nhost all all 127.0.0.1/32 scram-sha-256\n' | _svc_as_owner tee "$dir/pg_hba.conf" >/dev/null
    fi
    if ! _svc_as_owner "$bin/pg_ctl" -D "$dir" status >/dev/null 2>&1; then
        _svc_as_owner "$bin/pg_ctl" -D "$dir" -w -l "$BUYOUT_SERVICES_DIR/postgres.log" \
            -o "-k $BUYOUT_SERVICES_DIR -p $BUYOUT_PG_PORT -c listen_addresses=127.0.0.1 -c max_connections=300" start >/dev/null ||
            { cat "$BUYOUT_SERVICES_DIR/postgres.log" >&2; return 1; }
    fi
}

_svc_start_sqlserver() {
    local proj="$_svc_root/stubs/SqlServer/SqlServer.csproj" dll="$_svc_root/stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll"
    _svc_stop_pid sqlserver
    dotnet build "$proj" -nologo -v q -clp:ErrorsOnly >"$BUYOUT_SERVICES_DIR/sqlserver-build.log" 2>&1 ||
        { cat "$BUYOUT_SERVICES_DIR/sqlserver-build.log" >&2; return 1; }
    dotnet "$dll" --pg "Host=$BUYOUT_SERVICES_DIR;Port=$BUYOUT_PG_PORT;Username=postgres" --port "$_svc_sql_port" \
        --sa-password "$SQLSERVER_SA_PASSWORD" >"$BUYOUT_SERVICES_DIR/sqlserver.log" 2>&1 &
    echo $! >"$BUYOUT_SERVICES_DIR/sqlserver.pid"
    local i
    for i in $(seq 1 120); do
        grep -q "listening" "$BUYOUT_SERVICES_DIR/sqlserver.log" 2>/dev/null && return 0
        kill -0 "$(cat "$BUYOUT_SERVICES_DIR/sqlserver.pid")" 2>/dev/null || break
        sleep 0.5
    done
    echo "services: the SQL Server stand-in did not start:" >&2
    cat "$BUYOUT_SERVICES_DIR/sqlserver.log" >&2
    return 1
}

# Windows sign-in stand-in: a library with the System.Net.Security.Native GSSAPI entry points,
# mapped in a copy of Mono's config that MONO_CONFIG names.
_svc_start_signin() {
    local lib="$BUYOUT_SERVICES_DIR/libStandInSignIn.so"
    # Written aside and moved in place, so a program starting meanwhile never reads half a file.
    cc -shared -fPIC -O2 -o "$lib.$$" "$_svc_root/stubs/WindowsSignIn/signin.c" && mv -f "$lib.$$" "$lib" || return 1
    grep -v 'dll="System.Net.Security.Native"' /etc/mono/config |
        sed "s|</configuration>|\t<dllmap dll=\"System.Net.Security.Native\" target=\"$lib\" os=\"!windows\" />\n</configuration>|" \
        >"$BUYOUT_SERVICES_DIR/mono-config.$$" && mv -f "$BUYOUT_SERVICES_DIR/mono-config.$$" "$BUYOUT_SERVICES_DIR/mono-config"
    export MONO_CONFIG="$BUYOUT_SERVICES_DIR/mono-config"
}

_svc_stop_pid() {
    local f="$BUYOUT_SERVICES_DIR/$1.pid"
    if [ -f "$f" ]; then
        kill "$(cat "$f")" 2>/dev/null
        rm -f "$f"
    fi
}

case "${1:-}" in
    start)
        _svc_start_postgres && _svc_start_signin && _svc_start_sqlserver || return 1
        # Stand-in printer (stubs/Printer): the CUPS queue BuyOutPrinter, the default printer.
        source "$_svc_root/stubs/Printer/printer.sh" && _prn_start || return 1
        # --- SendGrid stand-in: start ---
        # SendGrid mail send stand-in (stubs/SendGrid), 127.0.0.1:48993; accepted messages go to
        # $BUYOUT_SERVICES_DIR/sendgrid-outbox as .eml files. BRINETIA_SENDGRID_HOST points Email at it.
        _svc_stop_pid sendgrid
        python3 "$_svc_root/stubs/SendGrid/sendgrid_server.py" 48993 "$BUYOUT_SERVICES_DIR/sendgrid-outbox" >"$BUYOUT_SERVICES_DIR/sendgrid.log" 2>&1 &
        echo $! >"$BUYOUT_SERVICES_DIR/sendgrid.pid"
        export BRINETIA_SENDGRID_HOST="http://127.0.0.1:48993"
        for _i in $(seq 1 50); do (exec 3<>/dev/tcp/127.0.0.1/48993) 2>/dev/null && break; sleep 0.1; done
        # --- SendGrid stand-in: end ---
        # --- licence-server stand-in: start ---
        # Entitlement server stand-in for the licence service (stubs/LicenseServer), 127.0.0.1:48990.
        _svc_stop_pid licenceserver
        python3 "$_svc_root/stubs/LicenseServer/entitlement_server.py" 48990 >"$BUYOUT_SERVICES_DIR/licenceserver.log" 2>&1 &
        echo $! >"$BUYOUT_SERVICES_DIR/licenceserver.pid"
        for _i in $(seq 1 50); do (exec 3<>/dev/tcp/127.0.0.1/48990) 2>/dev/null && break; sleep 0.1; done
        # --- licence-server stand-in: end ---
        ;;
    stop)
        # --- SendGrid stand-in: stop ---
        _svc_stop_pid sendgrid
        unset BRINETIA_SENDGRID_HOST
        # --- SendGrid stand-in: end ---
        # --- licence-server stand-in: stop ---
        _svc_stop_pid licenceserver
        # --- licence-server stand-in: end ---
        _svc_stop_pid sqlserver
        source "$_svc_root/stubs/Printer/printer.sh" && _prn_stop
        if [ -f "$BUYOUT_SERVICES_DIR/pg/PG_VERSION" ]; then
            _svc_as_owner "$(_svc_pg_bin)/pg_ctl" -D "$BUYOUT_SERVICES_DIR/pg" -m fast stop >/dev/null 2>&1
        fi
        unset MONO_CONFIG
        ;;
    *)
        echo "usage: source scripts/services.sh start|stop" >&2
        return 2
        ;;
esac
