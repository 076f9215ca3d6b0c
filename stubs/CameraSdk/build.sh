#!/bin/sh
# Builds the camera SDK stand-in (CameraSdk.c) as bin/libCameraSdk.so; CynoNia.dll.config maps the five SDK DLL names to it.
set -e
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -Wall -Wextra -fvisibility=hidden -o bin/libCameraSdk.so CameraSdk.c -lpthread
