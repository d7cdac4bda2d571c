#!/usr/bin/env python3
"""Stand-in for the update server that frmUpdateCheck (003_TalsaRia) downloads its version file from.

Serves the files of a folder over HTTP on 127.0.0.1:<port>, addressed as an HTTP proxy is:
TalsaRia started with http_proxy=http://127.0.0.1:<port> sends "GET http://host/path?query"
with the absolute address; the path part (host and query dropped) names the file in the folder.
A missing file answers 404. Nothing is made up: the answer is the file as it is in the folder.

Usage: python3 stubs/update_server.py <folder> <port>
"""
import os
import sys
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        path = urllib.parse.unquote(urllib.parse.urlsplit(self.path).path)
        file = os.path.realpath(os.path.join(ROOT, path.lstrip("/")))
        if not file.startswith(ROOT + os.sep) or not os.path.isfile(file):
            self.send_error(404)
            return
        with open(file, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "text/html")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    if len(sys.argv) != 3:
        sys.exit("usage: update_server.py <folder> <port>")
    ROOT = os.path.realpath(sys.argv[1])
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[2])), Handler)
    print("serving %s on 127.0.0.1:%d" % (ROOT, server.server_address[1]), flush=True)
    server.serve_forever()
