# Stand-in for the FTP server inside a VX unit (the unit's /A/data, /A/Message and /A/mail folders),
# for tests on 127.0.0.1 only. It is Debian's python3-pyftpdlib, run as one user over a given root
# folder on a free port (printed on the first line of stdout). Like the unit, NLST takes a file mask
# ("NLST *.txt"), which pyftpdlib alone does not. The end of a transfer (226) is answered 0.2 s after
# the data connection closes, so it never reaches the program in one read with the 125/150 before it:
# the program's client (Remote/Ftp/FTP.cs ReadLine) keeps only the last line of what one read brings.
#   /usr/bin/python3 unit_ftp.py ROOT USER PASSWORD
import fnmatch
import os
import sys

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.filesystems import FilesystemError
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class UnitHandler(FTPHandler):
    def ftp_NLST(self, path):
        mask = os.path.basename(path)
        if not any(c in mask for c in "*?["):
            return FTPHandler.ftp_NLST(self, path)
        folder = os.path.dirname(path)
        try:
            names = [n for n in self.run_as_current_user(self.fs.listdir, folder) if fnmatch.fnmatch(n, mask)]
        except (OSError, FilesystemError) as err:
            self.respond('550 %s.' % err)
            return
        data = ''.join(n + '\r\n' for n in sorted(names)).encode('utf8', self.unicode_errors)
        self.push_dtp_data(data, cmd="NLST")
        return path

    def respond(self, resp, logfun=None):
        if resp.startswith("226 "):
            self.ioloop.call_later(0.2, FTPHandler.respond, self, resp)
        else:
            FTPHandler.respond(self, resp)


authorizer = DummyAuthorizer()
authorizer.add_user(sys.argv[2], sys.argv[3], sys.argv[1], perm="elradfmwMT")
UnitHandler.authorizer = authorizer
UnitHandler.auth_failed_timeout = 0
server = FTPServer(("127.0.0.1", 0), UnitHandler)
print(server.address[1], flush=True)
server.serve_forever()
