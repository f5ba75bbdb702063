#!/bin/sh
# Stand-in for the Windows script fwchk.bat: exits 1 when the program path $1 is in the
# allowed list (firewall.list beside this script), 0 when it is not.
list="$(dirname "$0")/firewall.list"
[ -f "$list" ] && grep -qxF -- "$1" "$list" && exit 1
exit 0
