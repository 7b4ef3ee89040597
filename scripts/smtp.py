#!/usr/bin/python3
# The local SMTP server of the app's mail, on Debian's python3-aiosmtpd, listening on 127.0.0.1:25. It keeps every
# message, whatever its recipient, in a maildir (new/ holds one file a message); offers STARTTLS down to TLS 1.0, the
# only version Mono's SmtpClient speaks; and, over TLS, takes AUTH for the one user and password given.
# Usage: smtp.py MAILDIR CERT KEY USER PASSWORD
import signal, ssl, sys
from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult

maildir, cert, key, user, password = sys.argv[1:6]
tls = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
tls.minimum_version = ssl.TLSVersion.TLSv1
tls.set_ciphers("DEFAULT:@SECLEVEL=0")
tls.load_cert_chain(cert, key)


def authenticator(server, session, envelope, mechanism, auth_data):
    return AuthResult(success=auth_data.login.decode() == user and auth_data.password.decode() == password)


Controller(Mailbox(maildir), hostname="127.0.0.1", port=25, tls_context=tls, authenticator=authenticator).start()
signal.pause()
