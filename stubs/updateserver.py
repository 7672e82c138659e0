#!/usr/bin/env python3
"""Stand-in for the update web server, for LiveUpdate's tests and example only.

Answers GET and POST with the file under FOLDER at the request URL's path, whatever the host name
(a request sent through a proxy carries the full URL), and 404 when there is none. The library's
fixed update address reaches it through the proxy setting of the host's config file.

Usage: python3 stubs/updateserver.py PORT FOLDER
"""
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote, urlsplit


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        length = int(self.headers.get('Content-Length') or 0)
        if length:
            self.rfile.read(length)
        path = os.path.join(sys.argv[2], unquote(urlsplit(self.path).path).lstrip('/'))
        if not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, 'rb') as served:
            data = served.read()
        self.send_response(200)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    do_POST = do_GET


if __name__ == '__main__':
    ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
