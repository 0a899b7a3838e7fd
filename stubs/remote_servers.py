#!/usr/bin/env python3
"""Stand-in for the remote servers the library and the installer talk to.

It binds 127.0.0.1 only and answers both plain and proxy-style requests
(GET http://klient.example/... HTTP/1.1), so a client reaches it through a proxy
setting. What it serves:
  /install/Klient40.zip  the client zip, made at start from the stand-in client exe (--client)
  /connector/Default.aspx  the connector (ME.MarketServer.Connector): fun=listwebs, listfiles,
      downloadfile (webcode or DesignCode), sendfile (POST), deletefile, listdesigns,
      listdesignfiles; u/p must be the account or a login created through the admin connector,
      and web files need rights to the web
  /connector/admin.aspx  the admin connector: fun=xml with sfun=logins (list, a=create|check),
      web-rights, web-db, web-disk, domain-db, domain-dns-primary, domain-dns-secondary
      (a=create|check; web-db also a=list), domain-db-create, domain-dns-primary-create,
      domain-dns-secondary-create; fun=mwebs&sfun=mwebaddrights; only the account may use it
  /connector/utility/utility.asp?F=proxy&url=...  the connector's proxy (Loader's useProxy),
      for 127.0.0.1 addresses only
  any other GET whose Host is a web's code (or www. and the code)  that web's files, as its
      web server would serve them
Its store is a folder (--store, a new temporary folder by default): webs/<webcode>/ holds the
files of each web, designs/<DesignCode>/ the designs (put there before the start). Logins,
rights, webs and domains are kept while it runs; the account (--user, --password, --fullname,
--agent) is login 1.

Start: python3 stubs/remote_servers.py --port 8088 --client path/to/MarketKlient.exe
       python3 stubs/remote_servers.py --port 8088 --user ucet --password heslo --fullname "Pavel Vzorek"
"""
import argparse
import io
import mimetypes
import os
import sys
import tempfile
import threading
import time
import urllib.error
import urllib.request
import zipfile
from html import escape
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

DENIED = "Přístup odepřen"
BAD_LOGIN = "Neplatné jméno nebo heslo"


class State:
    files = {}          # path -> (content type, bytes)
    store = None        # folder of webs/ and designs/
    logins = []         # dicts: LoginID, AgentNo, UserName, Password, FullName, email, ...
    webs = {}           # webcode (lower) -> dict: WebID, SubjectID, name, WebCode, Owner, rights
    domains = {}        # domain (lower) -> dict: Code
    dns = {"primary": set(), "secondary": set()}
    attribs = {}        # (webcode lower, path lower) -> attrib sent with sendfile
    lock = threading.Lock()


def make_client_zip(client_exe):
    """The installer's download: the client exe (and what lies beside it) under its file name."""
    buf = io.BytesIO()
    with zipfile.ZipFile(buf, "w", zipfile.ZIP_DEFLATED) as zf:
        folder = os.path.dirname(os.path.abspath(client_exe))
        for name in sorted(os.listdir(folder)):
            full = os.path.join(folder, name)
            if os.path.isfile(full) and name.endswith((".exe", ".dll", ".config")):
                zf.write(full, name)
    return buf.getvalue()


def now():
    return time.strftime("%m/%d/%Y %I:%M:%S %p")


def attrs(d, names):
    return " ".join('%s="%s"' % (n, escape(str(d.get(n, "")))) for n in names)


def safe_path(root, rel):
    """A file of a web or design, found whatever the case of its name as on the Windows server:
    backslashes become slashes; nothing may leave root."""
    parts = [p for p in rel.replace("\\", "/").split("/") if p not in ("", ".")]
    if not parts or ".." in parts:
        return None
    path = root
    for part in parts:
        names = os.listdir(path) if os.path.isdir(path) else []
        path = os.path.join(path, part if part in names else next((n for n in names if n.lower() == part.lower()), part))
    return path


def web_dir(code):
    if not code or "/" in code or "\\" in code or code.startswith("."):
        return None
    return os.path.join(State.store, "webs", code.lower())


def file_list(root):
    out = []
    for folder, _, names in os.walk(root):
        for name in sorted(names):
            full = os.path.join(folder, name)
            st = os.stat(full)
            out.append((os.path.relpath(full, root).replace(os.sep, "\\"), st))
    return sorted(out)


def file_xml(code, root):
    rows = []
    for rel, st in file_list(root):
        attrib = State.attribs.get((code.lower(), rel.lower()), 32)
        rows.append('<file path="%s" size="%d" modified="%s" created="%s" attrib="%d" />' % (
            escape(rel), st.st_size, time.strftime("%m/%d/%Y %I:%M:%S %p", time.localtime(st.st_mtime)),
            time.strftime("%m/%d/%Y %I:%M:%S %p", time.localtime(st.st_ctime)), attrib))
    return "".join(rows)


def data(result, message, inner=""):
    return "<data><result>%d</result><message>%s</message>%s</data>" % (result, escape(message), inner)


def status(code, text, inner=""):
    return "<result><status>%d</status><text>%s</text>%s</result>" % (code, escape(text), inner)


def find_login(user, password):
    for login in State.logins:
        if login["UserName"] == user and login["Password"] == password:
            login["LastAccess"] = now()
            return login
    return None


class Connector:
    """Default.aspx: the web files and designs of a login."""

    def __init__(self, q, body):
        self.q, self.body = q, body

    def arg(self, name):
        return self.q.get(name, [""])[0]

    def run(self):
        login = find_login(self.arg("u"), self.arg("p"))
        fun = self.arg("fun")
        if fun == "downloadfile":
            return self.downloadfile(login)
        if login is None:
            return data(1, BAD_LOGIN)
        if fun == "listwebs":
            webs = [w for w in State.webs.values() if login["LoginID"] in w["rights"]]
            return data(0, "OK", "<serverwebs>%s</serverwebs>" % "".join(
                '<web webcode="%s" />' % escape(w["WebCode"]) for w in webs))
        if fun == "listdesigns":
            root = os.path.join(State.store, "designs")
            names = sorted(os.listdir(root)) if os.path.isdir(root) else []
            return data(0, "OK", "<serverdesigns>%s</serverdesigns>" % "".join(
                '<design designcode="%s" />' % escape(n) for n in names))
        if fun == "listdesignfiles":
            root = safe_path(os.path.join(State.store, "designs"), self.arg("DesignCode"))
            if root is None or not os.path.isdir(root):
                return data(6, "Design nenalezen")
            return data(0, "OK", "<serverfiles>%s</serverfiles>" % file_xml("", root))
        code = self.arg("webcode")
        web = State.webs.get(code.lower())
        if web is None:
            return data(2, "Web %s neexistuje" % code)
        if login["LoginID"] not in web["rights"]:
            return data(1, DENIED)
        root = web_dir(code)
        if fun == "listfiles":
            return data(0, "OK", "<serverfiles>%s</serverfiles>" % (file_xml(code, root) if os.path.isdir(root) else ""))
        path = safe_path(root, self.arg("FilePath"))
        if path is None:
            return data(3, "Neplatná cesta")
        if fun == "sendfile":
            os.makedirs(os.path.dirname(path), exist_ok=True)
            with open(path, "wb") as f:
                f.write(self.body)
            State.attribs[(code.lower(), os.path.relpath(path, root).replace(os.sep, "\\").lower())] = int(self.arg("attrib") or 32)
            return data(0, "Soubor uložen")
        if fun == "deletefile":
            if not os.path.isfile(path):
                return data(6, "Soubor nenalezen")
            os.remove(path)
            return data(0, "Soubor smazán")
        return data(4, "Neznámá funkce " + fun)

    def downloadfile(self, login):
        """The file's bytes; an error is <result>n</result> (6: no such file)."""
        if login is None:
            return "<result>1</result>" + BAD_LOGIN
        if self.arg("DesignCode"):
            root = safe_path(os.path.join(State.store, "designs"), self.arg("DesignCode"))
        else:
            web = State.webs.get(self.arg("webcode").lower())
            if web is None or login["LoginID"] not in web["rights"]:
                return "<result>1</result>" + DENIED
            root = web_dir(web["WebCode"])
        path = safe_path(root, self.arg("file")) if root else None
        if path is None or not os.path.isfile(path):
            return "<result>6</result>"
        with open(path, "rb") as f:
            return f.read()


class Admin:
    """admin.aspx: logins, rights, webs, domains and DNS; only for the account (login 1)."""

    def __init__(self, q):
        self.q = q

    def arg(self, name):
        for key, values in self.q.items():
            if key.lower() == name.lower():
                return values[0]
        return ""

    def run(self):
        login = find_login(self.arg("u"), self.arg("p"))
        fun, sfun, a = self.arg("fun"), self.arg("sfun"), self.arg("a")
        if login is None or login["LoginID"] != 1:
            if fun == "mwebs":
                return "<html><body><p>%s</p></body></html>" % DENIED
            return status(1, DENIED)
        if fun == "mwebs" and sfun == "mwebaddrights":
            return self.mwebaddrights()
        if sfun == "logins":
            return self.logins(a)
        if sfun == "web-rights":
            return self.web_rights()
        if sfun.endswith("-create"):
            return self.subject(sfun[:-len("-create")], "create", self.arg("Code"))
        return self.subject(sfun, a, self.arg("code"))

    def logins(self, a):
        names = ["LoginID", "AgentNo", "UserName", "Password", "FullName", "email", "CodeEmail",
                 "Created", "LastAccess"]
        if a == "create":
            user = self.arg("username")
            if not user or any(l["UserName"] == user for l in State.logins):
                return status(1, "Login %s už existuje nebo je prázdný" % user)
            State.logins.append({"LoginID": len(State.logins) + 1, "AgentNo": self.arg("AgentNo"),
                                 "UserName": user, "Password": self.arg("Password"),
                                 "FullName": self.arg("FullName"), "email": self.arg("email"),
                                 "CodeEmail": "", "Created": now(), "LastAccess": ""})
            return status(0, "Login vytvořen")
        if a == "check":
            rows = [l for l in State.logins if str(l["LoginID"]) == self.arg("loginid")]
        else:
            rows = State.logins
        return "<result>%s</result>" % "".join("<login %s />" % attrs(l, names) for l in rows)

    def grant(self, web_id, login_id):
        web = next((w for w in State.webs.values() if str(w["WebID"]) == web_id), None)
        login = next((l for l in State.logins if str(l["LoginID"]) == login_id), None)
        if web is None or login is None:
            return False
        web["rights"].add(login["LoginID"])
        return True

    def web_rights(self):
        web = State.webs.get(self.arg("code").lower())
        if web is None or not self.grant(str(web["WebID"]), self.arg("LoginID")):
            return status(1, "Web nebo login nenalezen")
        return status(0, "Práva nastavena")

    def mwebaddrights(self):
        ok = self.grant(self.arg("WebID"), self.arg("LoginID"))
        return "<html><body><p>%s</p></body></html>" % ("Práva přidána" if ok else "Web nebo login nenalezen")

    def subject(self, sfun, a, code):
        key = (code or "").lower()
        if sfun == "web-db":
            rows, names, tag = State.webs, ["WebID", "SubjectID", "name", "WebCode", "Owner"], "web"
        elif sfun == "domain-db":
            rows, names, tag = State.domains, ["Code"], "domain"
        elif sfun == "web-disk":
            return self.web_disk(a, code)
        elif sfun in ("domain-dns-primary", "domain-dns-secondary"):
            return self.zone(State.dns[sfun.rsplit("-", 1)[1]], a, key)
        else:
            return status(4, "Neznámý předmět " + sfun)
        if a == "create":
            if not key or key in rows or (sfun == "web-db" and web_dir(code) is None):
                return status(1, "%s %s už existuje nebo je neplatný" % (tag, code))
            if sfun == "web-db":
                rows[key] = {"WebID": len(rows) + 1, "SubjectID": 1, "name": code, "WebCode": code,
                             "Owner": State.logins[0]["FullName"], "rights": set()}
            else:
                rows[key] = {"Code": code}
            return status(0, "%s %s vytvořen" % (tag, code))
        found = list(rows.values()) if a == "list" and sfun == "web-db" else [rows[key]] if key in rows else []
        return "<result>%s</result>" % "".join("<%s %s />" % (tag, attrs(r, names)) for r in found)

    def web_disk(self, a, code):
        root = web_dir(code) if code else None
        if a == "create":
            if root is None or os.path.isdir(root):
                return status(1, "Složka webu %s už existuje nebo je neplatná" % code)
            os.makedirs(root)
            return status(0, "Složka webu %s vytvořena" % code)
        row = ""
        if root and os.path.isdir(root):
            size = sum(st.st_size for _, st in file_list(root))
            row = '<row Size="%d" />' % size
        return "<result>%s</result>" % row

    def zone(self, zones, a, key):
        if a == "create":
            if not key or key in zones:
                return status(1, "Zóna %s už existuje nebo je neplatná" % key)
            zones.add(key)
            return status(0, "Zóna %s vytvořena" % key)
        if key not in zones:
            return "<result><font color=red>Zóna nenalezena</font></result>"
        return '<result><font color=green><INSTANCE Zone="%s" /></font></result>' % escape(key)


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.0"

    def log_message(self, fmt, *args):
        sys.stderr.write("stub: " + (fmt % args) + "\n")

    def target(self):
        parts = urlsplit(self.path)          # absolute in proxy-style requests
        return parts.path, parse_qs(parts.query, keep_blank_values=True)

    def reply(self, code, body, content_type="text/plain; charset=utf-8"):
        if isinstance(body, str):
            body = body.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def answer(self, path, query, body):
        low = path.lower()
        if low == "/connector/default.aspx":
            with State.lock:
                out = Connector(query, body).run()
            self.reply(200, out, "application/octet-stream" if isinstance(out, bytes) else "text/xml; charset=utf-8")
            return True
        if low == "/connector/admin.aspx":
            with State.lock:
                out = Admin(query).run()
            self.reply(200, out, "text/html; charset=utf-8" if out.startswith("<html>") else "text/xml; charset=utf-8")
            return True
        if low == "/connector/utility/utility.asp" and query.get("F", [""])[0] == "proxy":
            self.utility_proxy(query.get("url", [""])[0])
            return True
        return None

    def utility_proxy(self, url):
        if urlsplit(url).hostname != "127.0.0.1":
            return self.reply(502, "proxy: jen adresy 127.0.0.1")
        opener = urllib.request.build_opener(urllib.request.ProxyHandler({}))
        try:
            with opener.open(url, timeout=30) as resp:
                return self.reply(resp.status, resp.read(), resp.headers.get("Content-Type", "application/octet-stream"))
        except urllib.error.HTTPError as e:
            return self.reply(e.code, e.read(), e.headers.get("Content-Type", "text/plain"))

    def serve_web(self, path):
        """A web's own site: the Host names the web, the path its file."""
        host = (self.headers.get("Host") or urlsplit(self.path).netloc).lower()
        web = State.webs.get(host) or State.webs.get(host[4:] if host.startswith("www.") else "")
        if web is None:
            return False
        file = safe_path(web_dir(web["WebCode"]), path if path.strip("/") else "index.html")
        if file is None or not os.path.isfile(file):
            self.reply(404, "not found: " + path)
            return True
        with open(file, "rb") as f:
            content = f.read()
        ctype = mimetypes.guess_type(file)[0] or "application/octet-stream"
        self.reply(200, content, ctype + ("; charset=utf-8" if ctype.startswith("text/") else ""))
        return True

    def do_GET(self):
        path, query = self.target()
        if path in State.files:
            content_type, data = State.files[path]
            return self.reply(200, data, content_type)
        if self.answer(path, query, b"") is None and not self.serve_web(path):
            self.reply(404, "not found: " + path)

    def do_POST(self):
        path, query = self.target()
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        if self.answer(path, query, body) is None:
            self.reply(404, "not found: " + path)


def main():
    ap = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    ap.add_argument("--port", type=int, default=8088)
    ap.add_argument("--client", help="stand-in client exe to serve as /install/Klient40.zip")
    ap.add_argument("--store", help="folder of webs/ and designs/ (default: a new temporary folder)")
    ap.add_argument("--user", default="ucet", help="the connector account (login 1)")
    ap.add_argument("--password", default="heslo", help="its password")
    ap.add_argument("--fullname", default="Správce", help="its full name")
    ap.add_argument("--agent", default="1", help="its agent number")
    args = ap.parse_args()
    if args.client:
        State.files["/install/Klient40.zip"] = ("application/zip", make_client_zip(args.client))
    State.store = args.store or tempfile.mkdtemp(prefix="connector-")
    State.logins.append({"LoginID": 1, "AgentNo": args.agent, "UserName": args.user,
                         "Password": args.password, "FullName": args.fullname, "email": "",
                         "CodeEmail": "", "Created": now(), "LastAccess": ""})
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("listening on 127.0.0.1:%d" % args.port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
