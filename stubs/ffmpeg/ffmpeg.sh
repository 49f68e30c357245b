#!/bin/sh
# Stands where frm_FileImport looks for ffmpeg (_PROCS\ffmpeg.exe, a file of that very name
# next to the program under Mono) and hands on to Debian's ffmpeg, the real package.
exec ffmpeg "$@"
