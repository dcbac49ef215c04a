#!/usr/bin/env python3
"""Stand-in for the IxriNix server, which this machine can't reach: HTTPS on 127.0.0.1.

It serves what the program calls (IXRINIX_HOSTNAME=localhost:PORT points the program at it):
  GET  /app_services/winapp/receipt/public_key  a PEM "PUBLIC KEY", made at each start
  GET  /app_services/winapp/receipt?...         always refuses: an error status with the error
       records ActivationProvider.ParseErrorDataResult reads (error_code, error_message). It is a
       licence server's stand-in: it never issues a receipt and holds no key that could sign one.
  POST /app_services/winapp/report              keeps each crash report, one file each, in --reports

At start it makes a self-signed certificate for localhost, has Mono trust it (cert-sync --user),
and prints "listening on PORT" once it accepts connections (--port 0 picks a free port).
Start: python3 stubs/ixrinix-server/server.py --port PORT --reports DIR
"""
import argparse
import http.server
import os
import ssl
import struct
import subprocess
import sys
import tempfile
from urllib.parse import urlparse, parse_qs


def records(pairs):
    body = b''
    for name, value in pairs:
        for text in (name, value):
            data = text.encode('utf-8')
            body += struct.pack('<i', len(data)) + data
    return struct.pack('<i', len(body)) + body


class Handler(http.server.BaseHTTPRequestHandler):
    def send(self, status, content_type, body):
        self.send_response(status)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        url = urlparse(self.path)
        if url.path == '/app_services/winapp/receipt/public_key':
            self.send(200, 'text/plain', self.server.public_key)
        elif url.path == '/app_services/winapp/receipt':
            code = parse_qs(url.query).get('activationCode', [''])[0]
            self.send(403, 'application/octet-stream', records([
                ('error_code', '1001'),
                ('error_message', 'activation code %s is not known' % code)]))
        else:
            self.send(404, 'text/plain', b'not found')

    def do_POST(self):
        if urlparse(self.path).path != '/app_services/winapp/report':
            self.send(404, 'text/plain', b'not found')
            return
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        self.server.report_count += 1
        name = os.path.join(self.server.reports, 'report-%d.xml' % self.server.report_count)
        with open(name, 'wb') as report:
            report.write(body)
        self.send(200, 'text/plain', b'ok')

    def log_message(self, format, *args):
        sys.stderr.write('ixrinix-server: ' + format % args + '\n')


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument('--port', type=int, default=0)
    parser.add_argument('--reports', default='reports')
    args = parser.parse_args()
    os.makedirs(args.reports, exist_ok=True)

    work = tempfile.mkdtemp(prefix='ixrinix-server-')
    key, cert, public_key = (os.path.join(work, n) for n in ('tls.key', 'tls.pem', 'public.pem'))
    subprocess.run(['openssl', 'req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-days', '30',
                    # A subject of its own: Mono's trust store files certificates by the subject's hash.
                    '-subj', '/CN=localhost/O=IxriNix server stand-in %s' % os.urandom(8).hex(), '-addext', 'subjectAltName=DNS:localhost,IP:127.0.0.1',
                    '-keyout', key, '-out', cert], check=True, capture_output=True)
    subprocess.run(['cert-sync', '--quiet', '--user', cert], check=True, capture_output=True)
    # The activation key pair; its private half is thrown away, as nothing is ever signed.
    subprocess.run(['openssl', 'genrsa', '-out', os.path.join(work, 'activation.key'), '2048'],
                   check=True, capture_output=True)
    subprocess.run(['openssl', 'rsa', '-in', os.path.join(work, 'activation.key'), '-pubout', '-out', public_key],
                   check=True, capture_output=True)
    os.remove(os.path.join(work, 'activation.key'))

    server = http.server.ThreadingHTTPServer(('127.0.0.1', args.port), Handler)
    server.reports = args.reports
    server.report_count = 0
    with open(public_key, 'rb') as pem:
        server.public_key = pem.read()
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(cert, key)
    server.socket = context.wrap_socket(server.socket, server_side=True)
    print('listening on %d' % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
