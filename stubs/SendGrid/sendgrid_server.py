#!/usr/bin/env python3
"""Stand-in for SendGrid's v3 Web API "mail send" (POST /v3/mail/send), which BrineTia.Common's
Email class calls through the SendGrid package. It checks each request the way the service does
(an API key, from, personalizations with at least one to, valid addresses, subject, content,
attachments) and answers 400 with SendGrid's {"errors": [...]} body when one fails, or 401 without
an API key. An accepted message is written to the outbox folder as a readable .eml file with its
attachments, and answered 202 with an X-Message-Id header. Nothing is sent anywhere.
Usage: sendgrid_server.py [port] [outbox]   (listens on 127.0.0.1; defaults 48993 and ./outbox)"""
import base64
import binascii
import email.policy
import itertools
import json
import os
import re
import sys
import time
import uuid
from email.message import EmailMessage
from email.utils import formataddr, formatdate
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HELP = "http://sendgrid.com/docs/API_Reference/Web_API_v3/Mail/errors.html#"
ADDRESS = re.compile(r"^[^@\s<>]+@[^@\s<>]+\.[^@\s<>]+$")
COUNTER = itertools.count(1)


def error(message, field=None, help_anchor=None):
    return {"message": message, "field": field, "help": HELP + help_anchor if help_anchor else None}


def check_address(obj, field, errors):
    if not isinstance(obj, dict) or not obj.get("email"):
        errors.append(error("The email parameter is required.", field + ".email", "message.personalizations"))
    elif not ADDRESS.match(obj["email"]):
        errors.append(error("Does not contain a valid address.", field + ".email", "message.personalizations"))


def check(mail):
    """Returns SendGrid's error objects for a mail send request; empty when it is valid."""
    errors = []
    sender = mail.get("from")
    if not isinstance(sender, dict) or not sender.get("email"):
        errors.append(error("The from object must be provided for every email send. It is an object that requires "
                            "the email parameter, but may also contain a name parameter.", "from", "message.from"))
    elif not ADDRESS.match(sender["email"]):
        errors.append(error("The from email does not contain a valid address.", "from.email", "message.from"))
    personalizations = mail.get("personalizations")
    if not isinstance(personalizations, list) or not personalizations:
        errors.append(error("The personalizations field is required and must have at least one personalization.",
                            "personalizations", "-Personalizations-Errors"))
        personalizations = []
    for i, p in enumerate(personalizations):
        field = "personalizations.%d" % i
        if not isinstance(p.get("to"), list) or not p["to"]:
            errors.append(error("The to array is required for all personalization objects, and must have at least one "
                                "email object with a valid email address.", field + ".to", "message.personalizations.to"))
        for kind in ("to", "cc", "bcc"):
            for j, address in enumerate(p.get(kind) or []):
                check_address(address, "%s.%s.%d" % (field, kind, j), errors)
    if not mail.get("subject") and not (personalizations and all(p.get("subject") for p in personalizations)):
        errors.append(error("The subject is required. You can get around this requirement if you use a template with "
                            "a subject defined or if every personalization has a subject defined.", "subject",
                            "message.subject"))
    content = mail.get("content")
    if not mail.get("template_id"):
        if not isinstance(content, list) or not content:
            errors.append(error("Unless a valid template_id is provided, the content parameter is required. There must "
                                "be at least one defined content block. We typically suggest both text/plain and "
                                "text/html blocks are included, but only one block is required.", "content",
                                "message.content"))
        else:
            for i, block in enumerate(content):
                if not block.get("value"):
                    errors.append(error("The content value must be a string at least one character in length.",
                                        "content.%d.value" % i, "message.content.value"))
    for i, attachment in enumerate(mail.get("attachments") or []):
        if not attachment.get("filename"):
            errors.append(error("The attachment filename parameter is required.", "attachments.%d.filename" % i,
                                "message.attachments.filename"))
        try:
            base64.b64decode(attachment.get("content") or "", validate=True)
            if not attachment.get("content"):
                errors.append(error("The attachment content is required.", "attachments.%d.content" % i,
                                    "message.attachments.content"))
        except binascii.Error:
            errors.append(error("The attachment content must be base64 encoded.", "attachments.%d.content" % i,
                                "message.attachments.content"))
    return errors


def address_list(objects):
    return ", ".join(formataddr((o.get("name") or "", o["email"])) for o in objects or [])


def to_eml(mail, message_id):
    """The message as it would have been delivered, with its attachments."""
    msg = EmailMessage(policy=email.policy.SMTPUTF8)
    msg["Message-ID"] = "<%s@sendgrid.stand-in>" % message_id
    msg["Date"] = formatdate(localtime=True)
    msg["From"] = formataddr((mail["from"].get("name") or "", mail["from"]["email"]))
    for kind in ("to", "cc", "bcc"):
        addresses = address_list(a for p in mail["personalizations"] for a in p.get(kind) or [])
        if addresses:
            msg[kind.capitalize()] = addresses
    msg["Subject"] = mail.get("subject") or mail["personalizations"][0].get("subject")
    for i, block in enumerate(mail.get("content") or []):
        subtype = block.get("type", "text/plain").split("/", 1)[-1]
        if i == 0:
            msg.set_content(block["value"], subtype=subtype, cte="8bit")
        else:
            msg.add_alternative(block["value"], subtype=subtype, cte="8bit")
    for attachment in mail.get("attachments") or []:
        data = base64.b64decode(attachment["content"])
        maintype, _, subtype = (attachment.get("type") or "application/octet-stream").partition("/")
        try:
            text = data.decode("utf-8")
        except UnicodeDecodeError:
            text = None
        # Text (a log, for one) stays readable; anything else is kept in base64.
        if text is not None and not re.search(r"[\x00-\x08\x0b\x0c\x0e-\x1f]", text):
            msg.add_attachment(text, subtype="plain", filename=attachment["filename"], cte="8bit")
        else:
            msg.add_attachment(data, maintype=maintype, subtype=subtype or "octet-stream", filename=attachment["filename"])
    return msg.as_bytes()


class Handler(BaseHTTPRequestHandler):
    outbox = "outbox"

    def reply(self, status, body=None, headers=()):
        data = json.dumps(body).encode("utf-8") if body is not None else b""
        self.send_response(status)
        for name, value in headers:
            self.send_header(name, value)
        if body is not None:
            self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        if self.path.split("?", 1)[0].rstrip("/") != "/v3/mail/send":
            return self.reply(404, {"errors": [{"field": None, "message": "resource not found"}]})
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if not self.headers.get("Authorization", "").startswith("Bearer ") or len(self.headers["Authorization"]) <= 7:
            return self.reply(401, {"errors": [{"field": None, "message": "authorization required"}]})
        try:
            mail = json.loads(body.decode("utf-8"))
            if not isinstance(mail, dict):
                raise ValueError
        except ValueError:
            return self.reply(400, {"errors": [error("Bad Request")]})
        errors = check(mail)
        if errors:
            return self.reply(400, {"errors": errors})
        message_id = uuid.uuid4().hex[:22]
        name = "%s-%04d-%s.eml" % (time.strftime("%Y%m%d-%H%M%S"), next(COUNTER), message_id)
        os.makedirs(self.outbox, exist_ok=True)
        with open(os.path.join(self.outbox, name), "wb") as f:
            f.write(to_eml(mail, message_id))
        self.reply(202, headers=[("X-Message-Id", message_id)])

    def log_message(self, format, *args):
        sys.stderr.write("sendgrid stand-in: %s\n" % (format % args))


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 48993
    Handler.outbox = sys.argv[2] if len(sys.argv) > 2 else "outbox"
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
