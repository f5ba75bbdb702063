#!/bin/sh
# Stand-in for the Windows script ipset.bat: records the adapter $1, address $2 and mask $3 in
# ipset.log beside this script and prints them, instead of setting the address.
echo "adapter=$1 address=$2 mask=$3" | tee -a "$(dirname "$0")/ipset.log"
