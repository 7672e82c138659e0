#!/usr/bin/env python3
"""Stand-in for SQL Server, for LiveUpdate's tests and example only: it is not SQL Server.

A TDS 7.4 listener on 127.0.0.1 that hands every statement to SQLite (Python's sqlite3), one SQLite
file per database named at login (the connection string's Initial Catalog) in DATA_FOLDER. It serves
what the library calls: a login without encryption, SQL batches, a stored procedure called by name
with no parameters (it returns the rows of the view or table of that name), begin/commit/rollback of
a transaction, and a failing statement sent back as an SQL error. Every value goes back as NVARCHAR.

Usage: python3 stubs/sqlserver.py PORT DATA_FOLDER
"""
import os
import socketserver
import sqlite3
import struct
import sys

PACKET_SIZE = 4096
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])
DONE, DONEPROC, DONEINPROC = 0xFD, 0xFE, 0xFF
MORE, ERROR, COUNT, ATTENTION = 0x01, 0x02, 0x10, 0x20


def b_varchar(text):
    data = text.encode('utf-16-le')
    return bytes([len(data) // 2]) + data


def token(kind, body):
    return struct.pack('<BH', kind, len(body)) + body


def envchange(kind, new, old):
    return token(0xE3, bytes([kind]) + new + old)


def done(kind, status, count=0):
    return struct.pack('<BHHQ', kind, status, 0, count)


def error(message):
    text = message.encode('utf-16-le')
    return token(0xAA, struct.pack('<iBBH', 50000, 1, 16, len(text) // 2) + text
                 + b_varchar('sqlserver-stub') + b_varchar('') + struct.pack('<i', 1))


def prelogin():
    # VERSION, ENCRYPTION (2: not supported), INSTOPT, THREADID, MARS
    options = [(0, b'\x0f\x00\x07\xd0\x00\x00'), (1, b'\x02'), (2, b'\x00'), (3, b''), (4, b'\x00')]
    head, data = b'', b''
    for option, value in options:
        head += struct.pack('>BHH', option, 5 * len(options) + 1 + len(data), len(value))
        data += value
    return head + b'\xff' + data


def result_set(cursor):
    names = [column[0] for column in cursor.description]
    out = bytearray(struct.pack('<BH', 0x81, len(names)))
    for name in names:
        out += struct.pack('<IHBH', 0, 1, 0xE7, 8000) + COLLATION + b_varchar(name)
    rows = cursor.fetchall()
    for row in rows:
        out.append(0xD1)
        for value in row:
            data = None if value is None else str(value).encode('utf-16-le')
            out += b'\xff\xff' if data is None else struct.pack('<H', len(data)) + data
    return bytes(out), len(rows)


def statements(sql):
    """Splits a batch into the single statements that sqlite3 executes one at a time."""
    current = ''
    for piece in sql.split(';'):
        current += piece
        if sqlite3.complete_statement(current + ';'):
            if current.strip():
                yield current
            current = ''
        else:
            current += ';'
    if current.strip():
        yield current


class Handler(socketserver.BaseRequestHandler):
    def handle(self):
        self.db = None
        self.transaction = 0
        while True:
            kind, data = self.receive()
            if kind is None:
                break
            if kind == 0x12:
                self.send(prelogin())
            elif kind == 0x10:
                self.send(self.login(data))
            elif kind == 0x01:
                self.send(self.run(data[self.headers(data):].decode('utf-16-le'), DONE))
            elif kind == 0x03:
                start = self.headers(data)
                length = struct.unpack_from('<H', data, start)[0]
                name = data[start + 2:start + 2 + 2 * length].decode('utf-16-le')
                self.send(self.run('SELECT * FROM "%s"' % name.replace('"', '""'), DONEPROC))
            elif kind == 0x0E:
                self.send(self.manage(struct.unpack_from('<H', data, self.headers(data))[0]))
            elif kind == 0x06:
                self.send(done(DONE, ATTENTION))
        if self.db:
            self.db.close()

    @staticmethod
    def headers(data):
        return struct.unpack_from('<I', data)[0]

    def receive(self):
        data = b''
        while True:
            header = self.read(8)
            if header is None:
                return None, None
            kind, status, length = struct.unpack('>BBH', header[:4])
            data += self.read(length - 8) or b''
            if status & 0x01:
                return kind, data

    def read(self, count):
        data = b''
        while len(data) < count:
            chunk = self.request.recv(count - len(data))
            if not chunk:
                return None
            data += chunk
        return data

    def send(self, data):
        size = PACKET_SIZE - 8
        for number, start in enumerate(range(0, max(len(data), 1), size)):
            chunk = data[start:start + size]
            last = 1 if start + size >= len(data) else 0
            self.request.sendall(struct.pack('>BBHHBB', 4, last, len(chunk) + 8, 0, (number + 1) % 256, 0) + chunk)

    def login(self, data):
        offset, length = struct.unpack_from('<HH', data, 68)
        name = data[offset:offset + 2 * length].decode('utf-16-le') or 'master'
        self.db = sqlite3.connect(os.path.join(sys.argv[2], name + '.db'), isolation_level=None, timeout=30)
        ack = struct.pack('<B', 1) + struct.pack('>I', 0x74000004) + b_varchar('sqlserver-stub') + bytes([1, 0, 0, 0])
        return (envchange(1, b_varchar(name), b_varchar('master'))
                + envchange(7, bytes([len(COLLATION)]) + COLLATION, b'\x00')
                + token(0xAD, ack)
                + envchange(4, b_varchar(str(PACKET_SIZE)), b_varchar(str(PACKET_SIZE)))
                + done(DONE, 0))

    def run(self, sql, final):
        """Runs every statement of a batch, or of a stored procedure, and answers its results."""
        inner = DONEINPROC if final == DONEPROC else DONE
        out, results, failure = bytearray(), [], None
        try:
            for statement in statements(sql):
                cursor = self.db.execute(statement)
                results.append(result_set(cursor) if cursor.description else (b'', cursor.rowcount))
        except sqlite3.Error as exc:
            failure = str(exc)
        for index, (rows, count) in enumerate(results):
            last = final == DONE and failure is None and index == len(results) - 1
            out += rows + done(inner, (0 if last else MORE) | (COUNT if count >= 0 else 0), max(count, 0))
        if failure is not None:
            out += error(failure) + done(final, ERROR)
        elif final == DONEPROC or not results:
            out += done(final, 0)
        return bytes(out)

    def manage(self, request):
        """Transaction manager requests: 5 begin, 7 commit, 8 rollback."""
        try:
            if request == 5:
                self.db.execute('BEGIN')
                self.transaction += 1
            elif request == 7:
                self.db.execute('COMMIT')
            elif request == 8:
                if self.db.in_transaction:
                    self.db.execute('ROLLBACK')
            else:
                return error('transaction request %d is not served' % request) + done(DONE, ERROR)
        except sqlite3.Error as exc:
            return error(str(exc)) + done(DONE, ERROR)
        descriptor = bytes([8]) + struct.pack('<Q', self.transaction)
        new, old = (descriptor, b'\x00') if request == 5 else (b'\x00', descriptor)
        return envchange({5: 8, 7: 9, 8: 10}[request], new, old) + done(DONE, 0)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == '__main__':
    os.makedirs(sys.argv[2], exist_ok=True)
    Server(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
