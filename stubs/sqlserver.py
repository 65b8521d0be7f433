#!/usr/bin/env python3
"""Stand-in for SQL Server, not SQL Server: python3 stubs/sqlserver.py src/pagemod.sql
Listens on 127.0.0.1:1433, makes the script's tables in an in-memory SQLite database and runs each
stored procedure's body there with the call's parameters. It speaks only the part of TDS 7.4 that
Mono's System.Data.SqlClient uses to call those procedures."""
import re, socketserver, sqlite3, struct, sys, threading

script = open(sys.argv[1]).read()
db = sqlite3.connect(':memory:', check_same_thread=False)
lock = threading.Lock()
types = {n.lower(): t.lower() for n, t in re.findall(r'(\w+) (int|bit|datetime|nvarchar)\b', script, re.I)}
procs = {}
for batch in re.split(r'^GO\s*$', script, flags=re.M):
	m = re.search(r'CREATE PROCEDURE (\w+)(.*?)\bAS\b(.*)', batch, re.S)
	if m:
		procs[m[1]] = (re.findall(r'(@\w+) (\w+)(?:\((\d+)\))?', m[2]), re.sub(r'@(\w+)', r':\1', m[3]))
	elif batch.strip():
		db.execute(batch.replace('int IDENTITY', 'integer'))

COLLATION = b'\x09\x04\xd0\x00\x34'
INFO = {'int': b'\x26\x04', 'smallint': b'\x26\x02', 'bit': b'\x68\x01', 'datetime': b'\x6f\x08',
	'nvarchar': b'\xe7\x40\x1f' + COLLATION}
SQLDBTYPE = {'int': 8, 'bit': 2, 'datetime': 4, 'nvarchar': 12}
PARAMS = [('PARAMETER_NAME', 'nvarchar'), ('PARAMETER_TYPE', 'smallint'), ('MANAGED_DATA_TYPE', 'smallint'),
	('CHARACTER_MAXIMUM_LENGTH', 'int')]


def text(s, size='B'):
	b = s.encode('utf-16le')
	return struct.pack('<' + size, len(b) // 2) + b


def value(t, v):
	if t == 'nvarchar':
		return b'\xff\xff' if v is None else struct.pack('<H', len(v.encode('utf-16le'))) + v.encode('utf-16le')
	if v is None:
		return b'\0'
	n = INFO[t][1]
	return bytes([n]) + (v if t == 'datetime' else v.to_bytes(n, 'little', signed=True))


def call(d):
	"""Runs one RPC request (after ALL_HEADERS: name, options, parameters) and gives its tokens."""
	i, = struct.unpack_from('<I', d)
	n, = struct.unpack_from('<H', d, i)
	name = d[i + 2:i + 2 + 2 * n].decode('utf-16le').split('.')[-1].strip('[]')
	i += 4 + 2 * n
	args = {}
	while i < len(d):
		n = d[i]
		key = d[i + 3:i + 1 + 2 * n].decode('utf-16le')
		i += 2 + 2 * n
		t = d[i]
		if t == 0xe7:
			n, = struct.unpack_from('<H', d, i + 8)
			i += 10
			args[key] = None if n == 0xffff else d[i:i + n].decode('utf-16le')
			n %= 0xffff
		else:
			n = d[i + 2]
			i += 3
			args[key] = None if n == 0 else d[i:i + n] if t == 0x6f else int.from_bytes(d[i:i + n], 'little', signed=True)
		i += n
	if name == 'sp_procedure_params_100_managed':
		cols = PARAMS
		rows = [('@RETURN_VALUE', 4, 8, None)] + [(p, 1, SQLDBTYPE[t.lower()], s and int(s) or None)
			for p, t, s in procs[args['procedure_name']][0]]
	else:
		with lock:
			cur = db.execute(procs[name][1], args)
			rows = cur.fetchall()
		cols = [(c[0], types[c[0]]) for c in cur.description or []]
	out = b''
	if cols:
		out = b'\x81' + struct.pack('<H', len(cols)) + b''.join(b'\0\0\0\0\x01\0' + INFO[t] + text(c) for c, t in cols)
		out += b''.join(b'\xd1' + b''.join(value(t, v) for (c, t), v in zip(cols, r)) for r in rows)
	return out + b'\xfe' + struct.pack('<HHQ', 0x10, 0, len(rows))


class Connection(socketserver.StreamRequestHandler):
	def handle(self):
		while True:
			d, status = b'', 0
			while not status & 1:
				head = self.rfile.read(8)
				if len(head) < 8:
					return
				kind, status, n = struct.unpack('>BBH', head[:4])
				d += self.rfile.read(n - 8)
			if kind == 0x12:
				out = b'\0\0\x0b\0\x06\x01\0\x11\0\x01\xff\x0e\0\0\0\0\0\x02'
			elif kind == 0x10:
				out = b'\xe3\x08\0\x07\x05' + COLLATION + b'\0\xad\x0a\0\x01\x74\0\0\x04\0\0\0\0\0\xfd' + bytes(12)
			else:
				try:
					out = call(d)
				except Exception as e:
					error = struct.pack('<IBB', 50000, 1, 16) + text(str(e), 'H') + bytes(6)
					out = b'\xaa' + struct.pack('<H', len(error)) + error + b'\xfd\x02' + bytes(11)
			for i in range(0, len(out), 4088):
				part = out[i:i + 4088]
				self.wfile.write(struct.pack('>BBHHBB', 4, i + 4088 >= len(out), len(part) + 8, 0, 1, 0) + part)


socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer(('127.0.0.1', 1433), Connection).serve_forever()
