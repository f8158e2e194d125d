#!/bin/sh
# Stand-in for the CDSL encryption tool (Web.config Encryption_ExePath): encrypts the file named by $1 with openssl into $1.enc.1 beside it,
# leaving no earlier encryption of that file for the page to take.
rm -f "$1".enc.*
exec openssl enc -aes-256-cbc -pbkdf2 -salt -pass pass:cdsl-stand-in -in "$1" -out "$1.enc.1"
