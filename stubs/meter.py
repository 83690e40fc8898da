#!/usr/bin/env python3
"""Stand-in for a Telnodor panel meter (a device, not rebuilt).

Opens a pseudo-terminal, links it as COM1 in the working folder, and answers the meter's serial
protocol (see src/TelnodorComm.cs) from its own 256-byte memory until it is stopped."""
import argparse
import os
import tty

parser = argparse.ArgumentParser(description=__doc__)
parser.add_argument("--address", default="01", help="the meter's address (default 01)")
parser.add_argument("--firmware", default="3.0", help="the firmware revision (default 3.0)")
args = parser.parse_args()

memory = bytearray(256)
memory[0x00] = round(float(args.firmware) * 10)
memory[0x01] = 0  # no output option


def store_word(address, value):
    memory[address:address + 2] = (value & 0xFFFF).to_bytes(2, "big")


def answer(command):
    """The meter's answer to one command without its '*' and CR, or None when it stays silent."""
    if command[:2] != args.address:
        return None
    code, value = command[2:4], command[4:]
    locked = any(memory[0x05:0x09])
    if code == "EF" and len(value) == 2:
        start = int(value, 16)
        return "".join("%02X " % b for b in memory[start:start + 14])
    if code == "21":
        digits = [int(d) for d in value]
        memory[0x07], memory[0x08], memory[0x05], memory[0x06] = digits
    elif code == "32":
        pass
    elif locked:
        return None
    elif code == "EF" and value == "I":
        memory[0x12:0x14] = memory[0x10:0x12]
    elif code == "33" and value == "V":
        memory[0x14:0x16] = memory[0x10:0x12]
    elif code == "EF":
        data = bytes.fromhex(value[2:])
        start = int(value[:2], 16)
        memory[start:start + len(data)] = data
    elif code == "20":
        memory[0x10:0x12] = bytes.fromhex(value)
    elif code in ("22", "23", "24"):
        store_word({"22": 0x16, "23": 0x18, "24": 0x1A}[code], int(value))
    return code + value


master, slave = os.openpty()
tty.setraw(slave)
if os.path.lexists("COM1"):
    os.remove("COM1")
os.symlink(os.ttyname(slave), "COM1")
print("meter %s on COM1 (%s)" % (args.address, os.ttyname(slave)), flush=True)
line = b""
while True:
    line += os.read(master, 256)
    while b"\r" in line:
        command, line = line.split(b"\r", 1)
        command = command.decode("ascii", "replace")
        reply = answer(command[1:]) if command.startswith("*") else None
        if reply is not None:
            os.write(master, reply.encode("ascii") + b"\r")
