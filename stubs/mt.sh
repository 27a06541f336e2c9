#!/bin/sh
# Off-Windows check build only: stands in for mt.exe (the manifest merge). Copies the first
# -manifest input to the -out: file.
in=""; out=""
while [ $# -gt 0 ]; do
  case "$1" in
    -manifest) [ -z "$in" ] && in="$2"; shift ;;
    -out:*) out="${1#-out:}" ;;
  esac
  shift
done
[ -n "$in" ] && [ -n "$out" ] && cp "$in" "$out"
exit 0
