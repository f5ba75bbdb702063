#!/bin/sh
# Stand-in for the Windows script fwdel.bat: removes the program path $1 from firewall.list
# beside this script.
list="$(dirname "$0")/firewall.list"
[ -f "$list" ] || exit 0
grep -vxF -- "$1" "$list" > "$list.new"
mv "$list.new" "$list"
echo "removed: $1"
