#!/usr/bin/env bash
# Builds and starts one program under Mono: ./run.sh DENCFGEU | DALROVEL | example
# Installs the shipped settings and data files where the code looks (only files not there yet,
# so saved settings stay), the host-program stand-in under each name, then starts the program
# with MONO_IOMAP=all so that the code's backslash paths work. Needs a display (Xvfb or real).
set -e
cd "$(dirname "$0")"
prog="${1:?usage: ./run.sh DENCFGEU|DALROVEL|example}"
dotnet build AlneTia.slnx -v q -nologo >/dev/null
share=/usr/share/DALMEZA/DEN          # CommonApplicationData under Mono is /usr/share
exe=run/DALMEZA/DEN/EXE               # ProgramFiles is empty under Mono: relative to run/
mkdir -p "$share/XML" "$share/DAT" "$share/LOG" "$exe"
for part in */data; do
  [ -d "$part/XML" ] && cp -rn "$part/XML/." "$share/XML/"
  [ -d "$part/DAT" ] && cp -rn "$part/DAT/." "$share/DAT/"
  [ -d "$part/EXE" ] && cp -rn "$part/EXE/." "$exe/"
done
# ProgramFiles is empty under Mono, so the program folder is the relative path DALMEZA\DEN\EXE, and
# MONO_IOMAP maps the backslashes of absolute paths only: links named with backslashes stand in
# (from run/, from the program folder, the working folder of the programs started from it, and for DEFAULT\*).
ln -sfn DALMEZA/DEN/EXE 'run/DALMEZA\DEN\EXE'
ln -sfn . "$exe/DALMEZA\\DEN\\EXE"
for f in "$exe"/DEFAULT/*; do [ -e "$f" ] && ln -sfn "DEFAULT/${f##*/}" "$exe/DEFAULT\\${f##*/}"; done
for name in DENSYSCTL.EXE DENCOMEBACK.exe DENCFGSP.EXE DENKEYBD.EXE; do
  cp stubs/HostProgram/bin/Debug/net48/HostProgram.exe "$exe/$name"
done
case "$prog" in
  DENCFGEU) out=001_AlneTiaDorbeRexDENCFGEU/bin/Debug/net48 ;;
  DALROVEL) out=002_AlneTiaDorbeRexDALROVEL/bin/Debug/net48 ;;
  example) out=examples/ALMEVIKExample/bin/Debug/net48; prog=ALMEVIKExample ;;
  *) echo "unknown program: $prog" >&2; exit 2 ;;
esac
cp -r --remove-destination "$out/." "$exe/"   # new files, so running programs keep theirs
cd run
MONO_IOMAP=all exec mono "DALMEZA/DEN/EXE/$prog.exe"
