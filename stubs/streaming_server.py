#!/usr/bin/env python3
"""Stand-in for the streaming (rendering) server, which can't be had here: it renders nothing.
streaming_server.py [PORT] listens on loopback and answers a POSTed session request of a class it
serves with a new service id and a ws:// endpoint with a port of its own; any other class is refused."""
import itertools, json, sys, uuid
from http.server import BaseHTTPRequestHandler, HTTPServer

PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 11182
PORTS = itertools.count(PORT + 1)


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        kind = json.loads(self.rfile.read(int(self.headers["Content-Length"]))).get("class")
        answer = {"IsOk": False, "ServiceId": "", "Endpoints": {}, "Reason": f"class {kind} is not served"}
        if kind in ("csr_session", "ssr_session"):
            answer = {"IsOk": True, "ServiceId": str(uuid.uuid4()), "Reason": "",
                      "Endpoints": {"ws": f"ws://127.0.0.1:{next(PORTS)}"}}
        body = json.dumps(answer).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
