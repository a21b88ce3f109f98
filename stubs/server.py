#!/usr/bin/env python3
"""Stand-in for the ticket API and the update host, on 127.0.0.1.

Usage: python3 server.py PORT [UPDATE_FOLDER]
- POST ...?func=setapperror appends the posted token and errorlog to setapperror.log
  in the current directory and replies "ok".
- GET <any path>/PC_Update.zip replies a zip of the files under UPDATE_FOLDER, or the file
  itself when UPDATE_FOLDER is a file (404 when none is given).
"""
import io
import os
import sys
import zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit


class Handler(BaseHTTPRequestHandler):
    def reply(self, code, body, content_type='text/plain; charset=utf-8'):
        self.send_response(code)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        form = parse_qs(self.rfile.read(int(self.headers.get('Content-Length', 0))).decode('utf-8'))
        if parse_qs(urlsplit(self.path).query).get('func') != ['setapperror']:
            return self.reply(404, b'unknown func')
        with open('setapperror.log', 'a', encoding='utf-8') as log:
            log.write('%s\t%s\n' % (form.get('token', [''])[0], form.get('errorlog', [''])[0]))
        self.reply(200, b'ok')

    def do_GET(self):
        folder = sys.argv[2] if len(sys.argv) > 2 else None
        if not urlsplit(self.path).path.endswith('/PC_Update.zip') or not folder:
            return self.reply(404, b'no package')
        if os.path.isfile(folder):
            with open(folder, 'rb') as package:
                return self.reply(200, package.read(), 'application/zip')
        data = io.BytesIO()
        with zipfile.ZipFile(data, 'w', zipfile.ZIP_DEFLATED) as package:
            for root, _, files in os.walk(folder):
                for name in files:
                    path = os.path.join(root, name)
                    package.write(path, os.path.relpath(path, folder))
        self.reply(200, data.getvalue(), 'application/zip')


ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
