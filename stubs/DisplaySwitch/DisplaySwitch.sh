#!/bin/sh
# Stand-in for Windows' DisplaySwitch.exe, which the front panel's Detect Displays runs with
# /extend (the desktop across every monitor), laid next to the program. The simulated machine's
# monitors always sit side by side, so there is nothing to change.
exit 0
