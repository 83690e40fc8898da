#!/usr/bin/env bash
# ./run.sh        builds MeterView and starts it against the meter stand-in (needs a display:
#                 xvfb-run -a ./run.sh where there is none)
# ./run.sh test   builds it and runs the tests against the meter stand-in under xvfb-run -a
set -e
cd "$(dirname "$0")"
if [ "$1" = test ]; then project=tests; else project=src; fi
dotnet build -nologo -v q "$project"
gcc -shared -fPIC -o stubs/ptyserial.so stubs/ptyserial.c -ldl
rm -f COM1
python3 stubs/meter.py &
meter=$!
trap 'kill $meter' EXIT
while [ ! -e COM1 ]; do sleep 0.1; done
export LD_PRELOAD="$PWD/stubs/ptyserial.so"
if [ "$1" = test ]; then
    # the tests keep their saved meters and log in a folder of their own
    export XDG_CONFIG_HOME="$(mktemp -d)"
    xvfb-run -a mono tests/bin/Debug/net48/MeterViewTests.exe
else
    mono src/bin/Debug/net48/MeterView.exe
fi
