#!/bin/sh
# Stand-in for the CDSL encryption tool (Web.config Encryption_ExePath): encrypts the file named by $1 with openssl into $1.enc.<n> beside it.
n=1
while [ -e "$1.enc.$n" ]; do n=$((n + 1)); done
exec openssl enc -aes-256-cbc -pbkdf2 -salt -pass pass:cdsl-stand-in -in "$1" -out "$1.enc.$n"
