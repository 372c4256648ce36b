#!/usr/bin/env python3
"""Stand-in for a network receipt or label printer (raw TCP, port 9100 on a real one).

Listens on 127.0.0.1:PORT and appends every byte it receives to OUTFILE, one connection
after another, the way the printer's raw port takes a job.

usage: netprinter.py PORT OUTFILE
"""
import socket
import sys


def main():
    port, out = int(sys.argv[1]), sys.argv[2]
    server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(("127.0.0.1", port))
    server.listen(5)
    while True:
        conn, _ = server.accept()
        with conn:
            while True:
                data = conn.recv(65536)
                if not data:
                    break
                with open(out, "ab") as f:
                    f.write(data)


if __name__ == "__main__":
    main()
