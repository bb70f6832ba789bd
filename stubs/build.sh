#!/bin/sh
set -e
out="${1:-$(dirname "$0")}"
mkdir -p "$out"
gcc -shared -fPIC -O2 -o "$out/libwin32stub.so" "$(dirname "$0")/win32.c"
