#!/bin/bash
# Builds the native stand-ins for kernel32.dll, advapi32.dll and user32.dll (see README.md)
# into the folder given as argument 1 (default: stubs/lib). Needs gcc only (libX11 is loaded
# at run time by libuser32.so).
set -e
src="$(cd "$(dirname "$0")" && pwd)"
out="${1:-$src/lib}"
mkdir -p "$out"
cc="${CC:-gcc} -O2 -Wall -shared -fPIC"
$cc -Wl,-soname,libkernel32.so -o "$out/libkernel32.so" "$src/kernel32.c" -lpthread
# advapi32/user32 share kernel32's last-error slot: linked to it, found beside them ($ORIGIN)
$cc -Wl,-soname,libadvapi32.so -o "$out/libadvapi32.so" "$src/advapi32.c" -L"$out" -lkernel32 -Wl,-rpath,'$ORIGIN'
$cc -Wl,-soname,libuser32.so -o "$out/libuser32.so" "$src/user32.c" -L"$out" -lkernel32 -ldl -lpthread -Wl,-rpath,'$ORIGIN'
