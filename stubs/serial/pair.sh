#!/usr/bin/env bash
# Stand-in for a serial cable to the modem: a null-modem pair of pseudo-terminals (raw, no echo)
# whose ends are the links PROGRAM_END and DEVICE_END. Runs until stopped.
# Usage: pair.sh PROGRAM_END DEVICE_END     (under Mono the program opens COM5 in its working folder)
exec socat pty,raw,echo=0,link="$1" pty,raw,echo=0,link="$2"
