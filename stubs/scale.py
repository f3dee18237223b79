# Stands in for a serial POS scale.
#
# Opens a pseudo-terminal, links its device to PATH (point the ScalePort setting there) and answers each
# weight request (W) with the weight given, as the scale's line: "  1.25 kg" and a carriage return.
# Mono's SerialPort opens a pseudo-terminal only with stubs/bin/ptyshim.so preloaded (see README).
#
#     python3 stubs/scale.py PATH WEIGHT    (e.g. /tmp/scale 1.25)
import os
import sys
import tty

path, weight = sys.argv[1], sys.argv[2]
master, slave = os.openpty()
tty.setraw(slave)
if os.path.lexists(path):
    os.remove(path)
os.symlink(os.ttyname(slave), path)
while True:
    for request in os.read(master, 1024):
        if request == ord("W"):
            os.write(master, f"  {weight} kg\r".encode())
