#!/usr/bin/env python3
# Stand-in for the maker's servers: catalogue, course files, the xue999 web service, download log.
"""Serves stubs/server/ over HTTP on 127.0.0.1 and answers the program's service calls.

    python3 stubs/server.py PORT [DATA_FOLDER [ROOT_FOLDER]]

GET/HEAD /<path>                          a file under ROOT_FOLDER (default stubs/server/; Range: bytes=a-b gives 206)
POST /servicedown/DataDownUploadForX.asmx SOAP 1.1: GetDate, UploadData, QueryResourcesXue999
GET or POST /downlog                      download log: the fields are kept in downlog.jsonl
POST /suggest                             feedback (意见反馈): the fields are kept in suggest.jsonl
GET /search?key=K&machine=M               web-resource search over ROOT_FOLDER/web/index.xml (SearchNetForm)
POST /upload?machine=M&name=N             a file (raw body or multipart) kept in uploads/M/N
DATA_FOLDER (default stubs/server/data/) holds what the program sends.
"""
import base64, datetime, email, email.policy, email.utils, gzip, json, mimetypes, os, sys, threading
import urllib.parse
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'server')
DATA = os.path.join(ROOT, 'data')
LOCK = threading.Lock()
NS = 'http://tempuri.org/'
XSI_NIL = '{http://www.w3.org/2001/XMLSchema-instance}nil'
DATE_FORMAT = '%Y-%m-%d %H:%M:%S.%f'
# Order of OperateXml.UpLoadBaiduFile's array; its fifth value (the course's add time) is kept
# as sent, while UpdateTime is the server's time of the upload.
UPLOAD_FIELDS = ['Id', 'Url', 'FileName', 'FileSize', 'DataAddTime', 'Node1', 'Node2', 'Node3', 'Node4',
                 'Node5', 'Node6', 'Grade', 'Subject', 'Publisher', 'ISBN', 'Edition', 'machinePath',
                 'machineIds']
# The columns OperateXml.DownLoadBaiduFile reads from the answer's first table.
COLUMNS = ['Node1', 'Node2', 'Node3', 'Node4', 'Node5', 'Node6', 'Id', 'Url', 'FileName', 'FileSize',
           'UpdateTime', 'Grade', 'Publisher', 'Subject', 'ISBN', 'Edition', 'machinePath', 'machineIds']
TABLE = 'TB_Resources'


def now():
    """The server's time as GetDate hands it out; rows are stamped with it (milliseconds)."""
    return datetime.datetime.now().strftime(DATE_FORMAT)[:-3]


def data_path(*names):
    os.makedirs(DATA, exist_ok=True)
    return os.path.join(DATA, *names)


def load_rows():
    path = data_path('resources.json')
    if not os.path.exists(path):
        return []
    with open(path, encoding='utf-8') as f:
        return json.load(f)


def upload_data(values):
    row = dict(zip(UPLOAD_FIELDS, values))
    with LOCK:
        row['UpdateTime'] = now()
        rows = [r for r in load_rows() if r.get('Id') != row.get('Id')] + [row]
        with open(data_path('resources.json'), 'w', encoding='utf-8') as f:
            json.dump(rows, f, ensure_ascii=False, indent=1)
    return True


def dataset_gzip(rows):
    """The rows as DataSet.WriteXml(..., XmlWriteMode.WriteSchema) writes them, gzipped."""
    fields = ''.join('<xs:element name="%s" type="xs:string" minOccurs="0" />' % c for c in COLUMNS)
    out = ['<?xml version="1.0" standalone="yes"?>\n<NewDataSet>',
           '<xs:schema id="NewDataSet" xmlns="" xmlns:xs="http://www.w3.org/2001/XMLSchema" '
           'xmlns:msdata="urn:schemas-microsoft-com:xml-msdata">'
           '<xs:element name="NewDataSet" msdata:IsDataSet="true" msdata:UseCurrentLocale="true">'
           '<xs:complexType><xs:choice minOccurs="0" maxOccurs="unbounded">'
           '<xs:element name="%s"><xs:complexType><xs:sequence>%s</xs:sequence></xs:complexType>'
           '</xs:element></xs:choice></xs:complexType></xs:element></xs:schema>' % (TABLE, fields)]
    for row in rows:
        out.append('<%s>%s</%s>' % (TABLE, ''.join('<%s>%s</%s>' % (c, escape(row[c]), c)
                                                   for c in COLUMNS if row.get(c) is not None), TABLE))
    out.append('</NewDataSet>')
    return gzip.compress('\n'.join(out).encode('utf-8'))


def query_resources(last_date):
    with LOCK:
        rows = [r for r in load_rows() if r['UpdateTime'] > (last_date or '')]
    return base64.b64encode(dataset_gzip(rows)).decode('ascii')


def soap_call(body):
    """Answers one SOAP 1.1 call; returns (method, result text)."""
    call = ET.fromstring(body).find('{http://schemas.xmlsoap.org/soap/envelope/}Body')[0]
    method = call.tag.split('}')[-1]
    if method == 'GetDate':
        return method, now()
    if method == 'UploadData':
        values = [None if e.get(XSI_NIL) == 'true' else (e.text or '') for e in call.iter('{%s}string' % NS)]
        return method, 'true' if upload_data(values) else 'false'
    if method == 'QueryResourcesXue999':
        return method, query_resources(call.findtext('{%s}lastDate' % NS))
    raise KeyError(method)


def envelope(inner):
    return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope '
            'xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/" '
            'xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema">'
            '<soap:Body>%s</soap:Body></soap:Envelope>' % inner).encode('utf-8')


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def send(self, code, body, ctype='text/plain; charset=utf-8', headers=()):
        self.send_response(code)
        self.send_header('Content-Type', ctype)
        self.send_header('Content-Length', str(len(body)))
        for name, value in headers:
            self.send_header(name, value)
        self.end_headers()
        if self.command != 'HEAD':
            self.wfile.write(body)

    def body(self):
        return self.rfile.read(int(self.headers.get('Content-Length') or 0))

    def do_HEAD(self):
        self.do_GET()

    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        if url.path == '/downlog':
            return self.downlog(url.query)
        if url.path == '/search':
            return self.search(urllib.parse.parse_qs(url.query))
        path = os.path.normpath(os.path.join(ROOT, urllib.parse.unquote(url.path).lstrip('/')))
        if not path.startswith(ROOT + os.sep) or not os.path.isfile(path):
            return self.send(404, b'Not found')
        size = os.path.getsize(path)
        start, end, code = 0, size - 1, 200
        ranges = self.headers.get('Range', '')
        if ranges.startswith('bytes='):
            a, _, b = ranges[6:].split(',')[0].strip().partition('-')
            start, end = (int(a), min(int(b), size - 1) if b else size - 1) if a else (max(size - int(b), 0), size - 1)
            if start > end:
                return self.send(416, b'', headers=[('Content-Range', 'bytes */%d' % size)])
            code = 206
        with open(path, 'rb') as f:
            f.seek(start)
            data = f.read(end - start + 1)
        headers = [('Accept-Ranges', 'bytes'),
                   ('Last-Modified', email.utils.formatdate(os.path.getmtime(path), usegmt=True))]
        if code == 206:
            headers.append(('Content-Range', 'bytes %d-%d/%d' % (start, end, size)))
        self.send(code, data, mimetypes.guess_type(path)[0] or 'application/octet-stream', headers)

    def do_POST(self):
        url = urllib.parse.urlsplit(self.path)
        if url.path in ('/downlog', '/suggest'):
            return self.downlog(url.query + '&' + self.body().decode('utf-8'), url.path[1:] + '.jsonl')
        if url.path == '/upload':
            return self.upload(urllib.parse.parse_qs(url.query), self.body())
        if url.path.lower() != '/servicedown/datadownuploadforx.asmx':
            return self.send(404, b'Not found')
        try:
            method, result = soap_call(self.body())
            inner = '<%sResponse xmlns="%s"><%sResult>%s</%sResult></%sResponse>' % (
                method, NS, method, escape(result), method, method)
            self.send(200, envelope(inner), 'text/xml; charset=utf-8')
        except Exception as e:
            inner = '<soap:Fault><faultcode>soap:Server</faultcode><faultstring>%s</faultstring></soap:Fault>' % escape(repr(e))
            self.send(500, envelope(inner), 'text/xml; charset=utf-8')

    def downlog(self, query, name='downlog.jsonl'):
        entry = {k: v[-1] for k, v in urllib.parse.parse_qs(query, keep_blank_values=True).items()}
        entry['time'] = now()
        with LOCK, open(data_path(name), 'a', encoding='utf-8') as f:
            f.write(json.dumps(entry, ensure_ascii=False) + '\n')
        self.send(200, b'OK')

    def search(self, query):
        """The web files whose name, nodes or description hold every word of key, for the machine (if given)."""
        words = query.get('key', [''])[-1].lower().split()
        machine = query.get('machine', [''])[-1]
        found = ET.Element('Files')
        for f in ET.parse(os.path.join(ROOT, 'web', 'index.xml')).getroot().iter('File'):
            text = ' '.join(f.get(a, '') for a in ('FileName', 'Node2', 'Node3', 'Node4', 'Node5', 'Node6', 'FileContext')).lower()
            if all(w in text for w in words) and (not machine or machine in f.get('MachineIds', '').split('|')):
                e = ET.SubElement(found, 'File', f.attrib)
                e.set('FileUrl', 'http://%s/%s' % (self.headers.get('Host'), urllib.parse.quote(f.get('FileUrl'))))
        self.send(200, ET.tostring(found, encoding='utf-8'), 'text/xml; charset=utf-8')

    def upload(self, query, body):
        name = query.get('name', [''])[-1]
        ctype = self.headers.get('Content-Type', '')
        if ctype.startswith('multipart/form-data'):
            message = email.message_from_bytes(b'Content-Type: ' + ctype.encode() + b'\r\n\r\n' + body,
                                               policy=email.policy.HTTP)
            part = next(p for p in message.iter_parts() if p.get_filename())
            name, body = name or part.get_filename(), part.get_payload(decode=True)
        folder = data_path('uploads', os.path.basename(query.get('machine', [''])[-1]))
        os.makedirs(folder, exist_ok=True)
        with open(os.path.join(folder, os.path.basename(name)), 'wb') as f:
            f.write(body)
        self.send(200, b'OK')


if __name__ == '__main__':
    if len(sys.argv) > 2:
        DATA = os.path.abspath(sys.argv[2])
    if len(sys.argv) > 3:
        ROOT = os.path.abspath(sys.argv[3])
    ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
