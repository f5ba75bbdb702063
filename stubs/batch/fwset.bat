#!/bin/sh
# Stand-in for the Windows script fwset.bat: allows the program path $1 through the firewall by
# adding it to firewall.list beside this script.
echo "$1" >> "$(dirname "$0")/firewall.list"
echo "allowed: $1"
