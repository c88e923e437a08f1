#!/usr/bin/env python3
"""Stand-in for the calendar feed server, on 127.0.0.1.

The program reaches it as its HTTP proxy (http_proxy=http://127.0.0.1:PORT), so the URL in
Form1.cs stays as it is. For the calendar path it serves the XML file named on the command
line, read anew on every request, with an ETag made from the file's bytes, and answers
304 Not Modified when If-None-Match equals it.

    python3 stubs/feed.py PORT calendar.xml
"""
import hashlib
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlsplit

PATH = "/calendar/xml/calendar.xml"


class Feed(BaseHTTPRequestHandler):
    def do_GET(self):
        if urlsplit(self.path).path != PATH:
            self.send_error(404)
            return
        with open(sys.argv[2], "rb") as f:
            body = f.read()
        etag = '"%s"' % hashlib.sha1(body).hexdigest()
        if self.headers.get("If-None-Match") == etag:
            self.send_response(304)
            self.send_header("ETag", etag)
            self.end_headers()
            return
        self.send_response(200)
        self.send_header("Content-Type", "text/xml")
        self.send_header("Content-Length", str(len(body)))
        self.send_header("ETag", etag)
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", int(sys.argv[1])), Feed).serve_forever()
