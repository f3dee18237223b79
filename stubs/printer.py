# Stands in for an ESC/POS network receipt printer.
#
# Listens on 127.0.0.1:9100, appends every byte it receives to a file, and answers status requests:
# four bytes of automatic status back when GS a n (n not 0) turns it on, one byte for DLE EOT n.
# Both say: online, cover closed, paper present, drawer closed.
#
#     python3 stubs/printer.py [OUTPUT_FILE]    (default: printer.out)
import socketserver
import sys

OUTPUT = sys.argv[1] if len(sys.argv) > 1 else "printer.out"
AUTOMATIC_STATUS = bytes([0x14, 0x00, 0x00, 0x0F])
REAL_TIME_STATUS = bytes([0x12])


class Printer(socketserver.BaseRequestHandler):
    def handle(self):
        while data := self.request.recv(65536):
            with open(OUTPUT, "ab") as out:
                out.write(data)
            for i in range(len(data) - 2):
                if data[i:i + 2] == b"\x1da" and data[i + 2] != 0:
                    self.request.sendall(AUTOMATIC_STATUS)
                elif data[i:i + 2] == b"\x10\x04":
                    self.request.sendall(REAL_TIME_STATUS)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


Server(("127.0.0.1", 9100), Printer).serve_forever()
