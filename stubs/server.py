#!/usr/bin/env python3
"""Stand-in for the online services that the library calls: the video service (play-URL API and
the video files), the sign-in service and account API, and the comment server. Python 3's
standard library only; it binds 127.0.0.1.

    python3 stubs/server.py [port] [user] [password]

Port 0 or none picks a free port; the first line printed is "listening on PORT". Point
Common.PublicConfig.HttpProt at "http://127.0.0.1:PORT/": a request for host H and path P then
arrives as "/H/P", and the first segment picks the service. One account (built in as demo /
demo-password, or the user and password given) signs in; sessions live in memory.
"""
import base64
import hashlib
import json
import re
import secrets
import struct
import sys
import threading
import zlib
from functools import lru_cache
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

USER = sys.argv[2] if len(sys.argv) > 2 else 'demo'
PASSWORD = sys.argv[3] if len(sys.argv) > 3 else 'demo-password'
MID = 10001
LOCK = threading.Lock()
SESSIONS = {}   # SESSDATA -> mid
QR_KEYS = {}    # oauthKey -> confirmed


# --- RSA (PKCS#1 v1.5) for the password sign-in --------------------------------------------

def _probable_prime(n):
    if n % 2 == 0:
        return False
    d, s = n - 1, 0
    while d % 2 == 0:
        d, s = d // 2, s + 1
    for _ in range(32):
        x = pow(secrets.randbelow(n - 3) + 2, d, n)
        if x in (1, n - 1):
            continue
        for _ in range(s - 1):
            x = pow(x, 2, n)
            if x == n - 1:
                break
        else:
            return False
    return True


def _prime(bits):
    while True:
        n = secrets.randbits(bits) | (1 << (bits - 1)) | 1
        if (n - 1) % 65537 and _probable_prime(n):
            return n


def _der(tag, body):
    n = len(body)
    length = bytes([n]) if n < 0x80 else bytes([0x80 | ((n.bit_length() + 7) // 8)]) + n.to_bytes((n.bit_length() + 7) // 8, 'big')
    return bytes([tag]) + length + body


def _der_int(x):
    return _der(0x02, x.to_bytes(x.bit_length() // 8 + 1, 'big'))


def _make_key():
    p, q = _prime(512), _prime(512)
    n, e = p * q, 65537
    d = pow(e, -1, (p - 1) * (q - 1))
    spki = _der(0x30, _der(0x30, bytes.fromhex('06092a864886f70d0101010500'))
                + _der(0x03, b'\0' + _der(0x30, _der_int(n) + _der_int(e))))
    b64 = base64.b64encode(spki).decode()
    pem = '-----BEGIN PUBLIC KEY-----\n%s\n-----END PUBLIC KEY-----\n' % '\n'.join(b64[i:i + 64] for i in range(0, len(b64), 64))
    return n, d, pem


RSA_N, RSA_D, RSA_PEM = _make_key()


def rsa_decrypt(text):
    """The plain text of a base64 PKCS#1 v1.5 cipher text, or None."""
    try:
        k = (RSA_N.bit_length() + 7) // 8
        block = pow(int.from_bytes(base64.b64decode(text), 'big'), RSA_D, RSA_N).to_bytes(k, 'big')
        if block[:2] != b'\0\2':
            return None
        return block[block.index(b'\0', 2) + 1:].decode('utf-8')
    except (ValueError, UnicodeDecodeError):
        return None


# --- computed content ----------------------------------------------------------------------

@lru_cache(maxsize=8)
def video(cid):
    """The bytes of the video file for a cid: 100000 bytes plus 1000 a unit of cid % 1000."""
    size = 100000 + (cid % 1000) * 1000
    blocks = (hashlib.sha256(b'%d:%d' % (cid, i)).digest() for i in range((size + 31) // 32))
    return b''.join(blocks)[:size]


def comments(cid):
    """A danmaku XML: root i, one d a comment, its p starting with the time in seconds."""
    items = ''.join('<d p="%.2f,1,25,16777215,%d,0,%08x,%d">comment %d of %d</d>'
                    % (i * 2.5 + cid % 7 / 10, 1600000000 + i, cid, i, i + 1, cid) for i in range(3 + cid % 5))
    return ('<?xml version="1.0" encoding="UTF-8"?><i><chatserver>chat.bilibili.com</chatserver>'
            '<chatid>%d</chatid>%s</i>' % (cid, items))


def captcha_png():
    """A small grey noise picture as PNG."""
    width, height = 80, 30
    rows = b''.join(b'\0' + secrets.token_bytes(width) for _ in range(height))

    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data))
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', width, height, 8, 0, 0, 0, 0))
            + chunk(b'IDAT', zlib.compress(rows)) + chunk(b'IEND', b''))


def new_session():
    token = secrets.token_hex(16)
    with LOCK:
        SESSIONS[token] = MID
    # One cookie a header, each with its Path attribute.
    return [('Set-Cookie', 'DedeUserID=%d; Path=/' % MID), ('Set-Cookie', 'SESSDATA=%s; Path=/' % token),
            ('Set-Cookie', 'bili_jct=%s; Path=/' % secrets.token_hex(16))]


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def log_message(self, *args):
        pass

    def reply(self, status, body, kind='application/json; charset=utf-8', headers=()):
        if not isinstance(body, bytes):
            body = (json.dumps(body, ensure_ascii=False, separators=(',', ':')) if not isinstance(body, str) else body).encode('utf-8')
        self.send_response(status)
        self.send_header('Content-Type', kind)
        self.send_header('Content-Length', str(len(body)))
        for name, value in headers:
            self.send_header(name, value)
        self.end_headers()
        self.wfile.write(body)

    def signed_in(self):
        pairs = (pair.strip().partition('=') for pair in self.headers.get('Cookie', '').split(';'))
        tokens = [value for name, _, value in pairs if name == 'SESSDATA']
        with LOCK:
            return any(token in SESSIONS for token in tokens)

    def do_GET(self):
        self.route({})

    def do_POST(self):
        length = int(self.headers.get('Content-Length') or 0)
        self.route({k: v[0] for k, v in parse_qs(self.rfile.read(length).decode('utf-8')).items()})

    def route(self, form):
        url = urlsplit(self.path)
        host, _, path = url.path.lstrip('/').partition('/')
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        base = 'http://%s/' % self.headers.get('Host', '127.0.0.1')
        handler = ROUTES.get((host, '/' + path))
        if handler is None and host == 'video':
            handler = Handler.video_file
        elif handler is None and host == 'comment.bilibili.com' and path.endswith('.xml'):
            handler = Handler.comment_file
        if handler is None:
            return self.reply(404, {'code': -404, 'message': 'not found'})
        handler(self, '/' + path, query, form, base)

    # video service
    def playurl(self, path, query, form, base):
        cid = int(query.get('cid', '0'))
        if cid <= 0:
            return self.reply(200, {'code': -404, 'message': 'no video', 'data': None})
        name = 'video/%s/%d.flv'
        self.reply(200, {'code': 0, 'message': '0', 'data': {'quality': int(query.get('qn', '64')), 'durl': [
            {'order': 1, 'size': len(video(cid)), 'url': base + name % ('main', cid),
             'backup_url': [base + name % ('backup', cid)]}]}})

    def video_file(self, path, query, form, base):
        match = re.fullmatch(r'/\w+/(\d+)\.flv', path)
        if not match:
            return self.reply(404, {'code': -404})
        data = video(int(match.group(1)))
        wanted = re.fullmatch(r'bytes=(\d+)-(\d*)', self.headers.get('Range', ''))
        if not wanted:
            return self.reply(200, data, 'video/x-flv')
        start = int(wanted.group(1))
        end = min(int(wanted.group(2) or len(data) - 1), len(data) - 1)
        if start > end:
            return self.reply(416, b'', 'video/x-flv', [('Content-Range', 'bytes */%d' % len(data))])
        self.reply(206, data[start:end + 1], 'video/x-flv', [('Content-Range', 'bytes %d-%d/%d' % (start, end, len(data)))])

    # sign-in service
    def getkey(self, path, query, form, base):
        self.reply(200, {'hash': secrets.token_hex(8), 'key': RSA_PEM},
                   headers=[('Set-Cookie', 'sid=%s; Path=/' % secrets.token_hex(4))])

    def captcha(self, path, query, form, base):
        self.reply(200, captcha_png(), 'image/png', [('Set-Cookie', 'sid=%s; Path=/' % secrets.token_hex(4))])

    def qr_url(self, path, query, form, base):
        key = secrets.token_hex(16)
        with LOCK:
            QR_KEYS[key] = False
        self.reply(200, {'code': 0, 'status': True, 'data': {
            'url': base + 'passport.bilibili.com/qrcode/confirm?oauthKey=' + key, 'oauthKey': key}})

    def qr_confirm(self, path, query, form, base):
        """What a phone does when it opens the code's address and agrees."""
        with LOCK:
            known = QR_KEYS.get(query.get('oauthKey')) is not None
            if known:
                QR_KEYS[query['oauthKey']] = True
        self.reply(200 if known else 404, {'code': 0 if known else -2, 'message': 'confirmed' if known else 'unknown key'})

    def qr_info(self, path, query, form, base):
        with LOCK:
            state = QR_KEYS.get(form.get('oauthKey'))
        if state is None:
            return self.reply(200, {'code': -2, 'status': False, 'data': -2, 'message': 'key expired'})
        if not state:
            return self.reply(200, {'code': -4, 'data': -4})
        with LOCK:
            QR_KEYS.pop(form['oauthKey'], None)  # a key signs in once
        self.reply(200, {'code': 0, 'status': True, 'data': {'url': base}}, headers=new_session())

    def login(self, path, query, form, base):
        text = rsa_decrypt(form.get('pwd', ''))
        if form.get('userid') != USER or text is None or not text.endswith(PASSWORD):
            why = 'wrong user name or password'
        elif not form.get('vdcode'):
            why = 'captcha missing'
        else:
            return self.reply(200, {'status': True, 'data': {'redirectUrl': base}}, headers=new_session())
        self.reply(200, {'status': False, 'code': -105, 'data': {'message': why}})

    # account API
    def nav(self, path, query, form, base):
        if not self.signed_in():
            return self.reply(200, {'code': -101, 'message': 'not signed in', 'data': {'isLogin': False}})
        self.reply(200, {'code': 0, 'data': {'isLogin': True, 'mid': MID, 'uname': USER, 'face': base + 'face.jpg',
                   'money': 12, 'vipStatus': {'next_exp': 4500, 'currentLevel': 4, 'currentMin': 4500 - 1700,
                                              'currentExp': 3000}}})

    def coin_log(self, path, query, form, base):
        if not self.signed_in():
            return self.reply(200, {'code': -101, 'message': 'not signed in'})
        self.reply(200, {'code': 0, 'data': {'bcoin_balance': 5, 'type': 1, 'status': 1, 'user_status': 'normal'}})

    # comment server
    def comment_file(self, path, query, form, base):
        match = re.fullmatch(r'/(\d+)\.xml', path)
        if not match:
            return self.reply(404, {'code': -404})
        self.reply(200, comments(int(match.group(1))), 'text/xml; charset=utf-8')


ROUTES = {
    ('api.bilibili.com', '/x/player/playurl'): Handler.playurl,
    ('api.bilibili.com', '/x/web-interface/nav'): Handler.nav,
    ('api.bilibili.com', '/x/member/web/coin/log'): Handler.coin_log,
    ('passport.bilibili.com', '/login'): Handler.getkey,
    ('passport.bilibili.com', '/captcha'): Handler.captcha,
    ('passport.bilibili.com', '/qrcode/getLoginUrl'): Handler.qr_url,
    ('passport.bilibili.com', '/qrcode/confirm'): Handler.qr_confirm,
    ('passport.bilibili.com', '/qrcode/getLoginInfo'): Handler.qr_info,
    ('passport.bilibili.com', '/ajax/miniLogin/login'): Handler.login,
}


class Server(ThreadingHTTPServer):
    daemon_threads = True

    def handle_error(self, request, client_address):
        # A client that hangs up early (a length check that aborts) is normal.
        if not isinstance(sys.exc_info()[1], ConnectionError):
            super().handle_error(request, client_address)


if __name__ == '__main__':
    server = Server(('127.0.0.1', int(sys.argv[1]) if len(sys.argv) > 1 else 0), Handler)
    print('listening on %d' % server.server_address[1], flush=True)
    server.serve_forever()
