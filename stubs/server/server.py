#!/usr/bin/env python3
# Stand-in server for the three outside services the DorsaLia program talks to,
# none of which can be reached here:
#   1. the download server (static files under files/, URL path = file path),
#   2. the marketing REST API (under /marketo/: token, createOrUpdate lead, lead lookup),
#   3. the e-mail sending service (POST /email/send).
# It is a test fake only: it checks no credentials and sends no mail; it records
# what it was asked to do in emails.jsonl and leads.json in the record directory.
#
# Usage: python3 server.py PORT [--record DIR]    (binds 127.0.0.1:PORT; DIR defaults to .)

import json
import os
import sys
import threading
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

FILES = os.path.join(os.path.dirname(os.path.abspath(__file__)), "files")
TEXT_TYPES = {".html": "text/html", ".htm": "text/html", ".xml": "application/xml", ".txt": "text/plain"}
OTHER_TYPES = {".png": "image/png", ".exe": "application/octet-stream"}

lock = threading.Lock()
tokens = set()
leads = {}          # lowercased e-mail -> {"id", "email", "unsubscribed", "subscribedSSDDashboard"}
record_dir = "."
server_base = ""    # http://127.0.0.1:PORT


def leads_path():
    return os.path.join(record_dir, "leads.json")


def emails_path():
    return os.path.join(record_dir, "emails.jsonl")


def lead_list():
    return sorted(leads.values(), key=lambda lead: lead["id"])


def save_leads():
    tmp = leads_path() + ".tmp"
    with open(tmp, "w", encoding="utf-8") as f:
        json.dump(lead_list(), f, indent=1)
    os.replace(tmp, leads_path())


def load_leads():
    try:
        with open(leads_path(), encoding="utf-8") as f:
            for lead in json.load(f):
                leads[lead["email"].lower()] = lead
    except (OSError, ValueError, KeyError, TypeError):
        pass


def sent_emails():
    try:
        with open(emails_path(), encoding="utf-8") as f:
            return [json.loads(line) for line in f if line.strip()]
    except OSError:
        return []


def request_id():
    return uuid.uuid4().hex[:8] + "#" + uuid.uuid4().hex[:10]


def failure():
    return {"requestId": request_id(), "success": False, "result": []}


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"   # answers "100 Continue" and keeps connections alive

    def log_message(self, fmt, *args):
        sys.stderr.write("stub: %s\n" % (fmt % args))

    def reply(self, status, body=b"", ctype="text/plain; charset=utf-8"):
        if isinstance(body, str):
            body = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)

    def reply_json(self, obj, status=200):
        self.reply(status, json.dumps(obj), "application/json; charset=utf-8")

    def read_body(self):
        if "chunked" in self.headers.get("Transfer-Encoding", "").lower():
            data = b""
            while True:
                size = int(self.rfile.readline().split(b";")[0].strip() or b"0", 16)
                if size == 0:
                    while self.rfile.readline().strip():
                        pass
                    return data
                data += self.rfile.read(size)
                self.rfile.readline()
        return self.rfile.read(int(self.headers.get("Content-Length") or 0))

    def do_HEAD(self):
        self.do_GET()

    def do_GET(self):
        url = urlsplit(self.path)
        path, query = unquote(url.path), parse_qs(url.query)
        if path == "/":
            return self.reply(200, "DorsaLia stand-in server (download, marketing API, e-mail)\n")
        if path in ("/marketo", "/marketo/"):
            return self.reply(200, "stand-in marketing REST API\n")
        if path == "/marketo/identity/oauth/token":
            token = uuid.uuid4().hex
            if self.command == "GET":
                with lock:
                    tokens.add(token)
            return self.reply_json({"access_token": token, "token_type": "bearer",
                                    "expires_in": "3599", "scope": "api"})
        if path.startswith("/marketo/rest/v1/lead/") and path.endswith(".json"):
            return self.get_lead(path[len("/marketo/rest/v1/lead/"):-len(".json")], query)
        if path == "/marketo/leads":
            with lock:
                return self.reply_json(lead_list())
        if path == "/email/sent":
            with lock:
                return self.reply_json(sent_emails())
        return self.send_file(path)

    def do_POST(self):
        url = urlsplit(self.path)
        path, query = unquote(url.path), parse_qs(url.query)
        body = self.read_body().decode("utf-8-sig", errors="replace")
        if path == "/marketo/rest/v1/leads.json":
            return self.create_or_update(body, query)
        if path == "/email/send":
            return self.send_email(body)
        self.reply(404, "not found\n")

    def send_file(self, path):
        full = os.path.realpath(os.path.join(FILES, path.lstrip("/")))
        if not full.startswith(os.path.realpath(FILES) + os.sep) or not os.path.isfile(full):
            return self.reply(404, "not found\n")
        ext = os.path.splitext(full)[1].lower()
        with open(full, "rb") as f:
            data = f.read()
        if ext in TEXT_TYPES:
            data = data.decode("utf-8").replace("{SERVER}", server_base)
            return self.reply(200, data, TEXT_TYPES[ext] + "; charset=utf-8")
        self.reply(200, data, OTHER_TYPES.get(ext, "application/octet-stream"))

    def create_or_update(self, body, query):
        try:
            req = json.loads(body, strict=False)
            inputs = req["input"]
        except (ValueError, KeyError, TypeError):
            return self.reply(400, "bad JSON\n")
        with lock:
            if query.get("access_token", [""])[0] not in tokens:
                return self.reply_json(failure())
            result = []
            for item in inputs:
                email = str(item.get("email", ""))
                lead = leads.get(email.lower())
                status = "updated"
                if lead is None:
                    lead = {"id": max([l["id"] for l in leads.values()] + [0]) + 1, "email": email,
                            "unsubscribed": False, "subscribedSSDDashboard": False}
                    leads[email.lower()] = lead
                    status = "created"
                for flag in ("unsubscribed", "subscribedSSDDashboard"):
                    if flag in item:
                        lead[flag] = bool(item[flag])
                result.append({"id": lead["id"], "status": status})
            save_leads()
        self.reply_json({"requestId": request_id(), "result": result, "success": True})

    def get_lead(self, lead_id, query):
        with lock:
            if query.get("access_token", [""])[0] not in tokens:
                return self.reply_json(failure())
            found = [l for l in leads.values() if str(l["id"]) == lead_id]
            if not found:
                return self.reply_json(failure())
            lead = dict(found[0])
        self.reply_json({"requestId": request_id(), "result": [lead], "success": True})

    def send_email(self, body):
        try:
            msg = json.loads(body)
            record = {k: msg.get(k, "") for k in ("To", "Subject", "Body", "Token")}
        except (ValueError, AttributeError):
            return self.reply(400, "bad JSON\n")
        with lock:
            with open(emails_path(), "a", encoding="utf-8") as f:
                f.write(json.dumps(record) + "\n")
        sys.stderr.write("stub: e-mail to %s: %s\n" % (record["To"], record["Subject"]))
        self.reply_json({"success": True})


def main():
    global record_dir, server_base
    args = sys.argv[1:]
    if len(args) not in (1, 3) or (len(args) == 3 and args[1] != "--record") or not args[0].isdigit():
        sys.exit("usage: server.py PORT [--record DIR]")
    port = int(args[0])
    record_dir = args[2] if len(args) == 3 else "."
    os.makedirs(record_dir, exist_ok=True)
    server_base = "http://127.0.0.1:%d" % port
    load_leads()
    httpd = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    sys.stderr.write("stub: serving %s on %s, recording in %s\n"
                     % (FILES, server_base, os.path.abspath(record_dir)))
    try:
        httpd.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
