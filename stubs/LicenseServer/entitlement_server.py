#!/usr/bin/env python3
"""Stand-in for the online entitlement server that the licence service (BrineTia.Licensing) posts to at
<EntitlementUrl>/SyncServer, /DeauthorizeServer and /AllocateSeats. It always refuses: every
well-formed request is answered with the protocol's <Error><Message/></Error>, naming the
operation and the client, so no licence is ever granted.
Usage: entitlement_server.py [port]   (listens on 127.0.0.1, default port 48990)"""
import sys
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

OPERATIONS = ("SyncServer", "DeauthorizeServer", "AllocateSeats")


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        operation = self.path.rstrip("/").rsplit("/", 1)[-1]
        if operation not in OPERATIONS:
            return self.send_error(404)
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        try:
            client_id = ET.fromstring(body).findtext("ClientId") or ""
        except ET.ParseError:
            return self.send_error(400, "Request is not XML")
        message = "%s refused for client '%s': this licence server grants no licences." % (operation, client_id)
        reply = ("<Error><Message>%s</Message></Error>" % escape(message)).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(reply)))
        self.end_headers()
        self.wfile.write(reply)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 48990
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
