#!/bin/sh
# Stand-in for the Windows script open_pdf.bat: prints the path of the PDF that it was asked to
# open.
echo "open: $1"
