#!/usr/bin/env bash
# Starts the PIN pad program under Xvfb (building it where needed) in 002_RenvaTec/run/, a folder
# that holds the given ECRConf.ini (default: the sample beside this script; "none" for no file) as
# the file named C:\TaltavioPinPad\ECRConf.ini. The result is left there as C:\TaltavioPinPad\aut.ini
# or C:\TaltavioPinPad\blad.ini. POSBRIDGE_TRX_STATUS sets the status the PosBridge stand-in ends
# the sale with (default 0, OK; 25, say, for an expired card).
set -e
cd "$(dirname "$0")"
ini="${1:-ECRConf.ini}"
dotnet build -v q -nologo RenvaTec.csproj > /dev/null
mkdir -p run
rm -f 'run/C:\TaltavioPinPad\ECRConf.ini'
[ "$ini" = none ] || cp "$ini" 'run/C:\TaltavioPinPad\ECRConf.ini'
cd run
xvfb-run -a mono ../bin/RenvaTec.exe
for result in 'C:\TaltavioPinPad\aut.ini' 'C:\TaltavioPinPad\blad.ini'; do
    [ ! -f "$result" ] || { echo "$result:"; cat "$result"; }
done
