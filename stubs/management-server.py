#!/usr/bin/env python3
"""Stand-in for the management server that receives the diagnosis report (EnvironmentInfo as JSON)
which WebApiClient POSTs to the address in the setting ManagementServerUrl.

usage: management-server.py REPORT_FILE [PORT]   (listens on 127.0.0.1, port 18080 by default)

A body that is not JSON, or a report whose licenseList holds no serial, gets 400; every good
report is appended to REPORT_FILE as one line of JSON and gets 200.
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        try:
            report = json.loads(body)
            good = any(module.get('serial') for module in report.get('licenseList') or [])
        except (ValueError, AttributeError):
            good = False
        if good:
            with open(sys.argv[1], 'a', encoding='utf-8') as out:
                out.write(json.dumps(report, ensure_ascii=False) + '\n')
        self.send_response(200 if good else 400)
        self.send_header('Content-Length', '0')
        self.end_headers()


if __name__ == '__main__':
    port = int(sys.argv[2]) if len(sys.argv) > 2 else 18080
    HTTPServer(('127.0.0.1', port), Handler).serve_forever()
