#!/usr/bin/env python3
"""Stand-in for the remote servers the library and the installer talk to.

It binds 127.0.0.1 only and answers both plain and proxy-style requests
(GET http://klient.example/... HTTP/1.1), so a client reaches it through a proxy
setting. What it serves:
  /install/Klient40.zip  the client zip, made at start from the stand-in client exe (--client)

Start: python3 stubs/remote_servers.py --port 8088 --client path/to/MarketKlient.exe
"""
import argparse
import io
import os
import sys
import zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs


class State:
    files = {}          # path -> (content type, bytes)


def make_client_zip(client_exe):
    """The installer's download: the client exe (and what lies beside it) under its file name."""
    buf = io.BytesIO()
    with zipfile.ZipFile(buf, "w", zipfile.ZIP_DEFLATED) as zf:
        folder = os.path.dirname(os.path.abspath(client_exe))
        for name in sorted(os.listdir(folder)):
            full = os.path.join(folder, name)
            if os.path.isfile(full) and name.endswith((".exe", ".dll", ".config")):
                zf.write(full, name)
    return buf.getvalue()


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.0"

    def log_message(self, fmt, *args):
        sys.stderr.write("stub: " + (fmt % args) + "\n")

    def target(self):
        parts = urlsplit(self.path)          # absolute in proxy-style requests
        return parts.path, parse_qs(parts.query, keep_blank_values=True)

    def reply(self, code, body, content_type="text/plain; charset=utf-8"):
        if isinstance(body, str):
            body = body.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        path, query = self.target()
        if path in State.files:
            content_type, data = State.files[path]
            return self.reply(200, data, content_type)
        self.reply(404, "not found: " + path)


def main():
    ap = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    ap.add_argument("--port", type=int, default=8088)
    ap.add_argument("--client", help="stand-in client exe to serve as /install/Klient40.zip")
    args = ap.parse_args()
    if args.client:
        State.files["/install/Klient40.zip"] = ("application/zip", make_client_zip(args.client))
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("listening on 127.0.0.1:%d" % args.port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
