#!/usr/bin/env python3
"""Stand-in for a network receipt or label printer (raw TCP, port 9100 on a real one).

Listens on 127.0.0.1:PORT and appends every byte it receives to OUTFILE, one connection after
another, the way the printer's raw port takes a job. It answers the status requests of the
printer controllers as a printer in the given STATE would:

  request                       normal        paperout      coveropen     offline
  GS r 1        (通用)          00            0F            00            no answer
  DLE 06 1      (爱印)          09            11            11            no answer
  DLE 06 2      (爱印, errors)  01            04            08            no answer
  GS a n        (新北洋, 芯烨)  10 00 00 00   10 00 0C 00   30 00 00 00   no answer

The states error, undone and stopend answer as normal, but GS a with 00 00 00 00 (the fixed bit
clear: an error), 10 00 20 00 (a job left undone) and 10 00 00 20 (clear-stop-print ended). The
last two turn normal once the printer gets the command that clears them, DLE 06 07 08 08 and
DLE 06 07 08 04.

usage: netprinter.py PORT OUTFILE [normal|paperout|coveropen|offline|error|undone|stopend]
"""
import socket
import sys

ANSWERS = {
    "normal": {b"\x1dr\x01": b"\x00", b"\x10\x06\x01": b"\x09", b"\x10\x06\x02": b"\x01", b"\x1da": b"\x10\x00\x00\x00"},
    "paperout": {b"\x1dr\x01": b"\x0f", b"\x10\x06\x01": b"\x11", b"\x10\x06\x02": b"\x04", b"\x1da": b"\x10\x00\x0c\x00"},
    "coveropen": {b"\x1dr\x01": b"\x00", b"\x10\x06\x01": b"\x11", b"\x10\x06\x02": b"\x08", b"\x1da": b"\x30\x00\x00\x00"},
    "offline": {},
}
for state, status in (("error", b"\x00\x00\x00\x00"), ("undone", b"\x10\x00\x20\x00"), ("stopend", b"\x10\x00\x00\x20")):
    ANSWERS[state] = {**ANSWERS["normal"], b"\x1da": status}
CLEARS = {"undone": b"\x10\x06\x07\x08\x08", "stopend": b"\x10\x06\x07\x08\x04"}


def answer(data, answers):
    """The answers to the requests in data, in the order they came."""
    reply = b""
    for i in range(len(data)):
        for request, status in answers.items():
            # GS a takes one more byte, the status it enables.
            if data.startswith(request, i) and (request != b"\x1da" or i + 2 < len(data)):
                reply += status
    return reply


def main():
    port, out = int(sys.argv[1]), sys.argv[2]
    state = sys.argv[3] if len(sys.argv) > 3 else "normal"
    answers = ANSWERS[state]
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
                if state in CLEARS and CLEARS[state] in data:
                    answers = ANSWERS["normal"]
                reply = answer(data, answers)
                if reply:
                    conn.sendall(reply)


if __name__ == "__main__":
    main()
