/*
 * Stand-in for a sound card, which this machine lacks. ALSA's default device is its `file`
 * plugin (stubs/soundcard/asound.conf, laid next to the program, where ALSA_CONFIG_PATH points),
 * which pipes the raw samples here. Like a card it takes them at the stream's pace, 44.1 kHz
 * 16-bit mono (8,820 bytes each 0.1 s), and keeps them in the file that $SIMULATED_SOUNDCARD
 * names (appended; /dev/null when unset). Built by the build with gcc as `soundcard`.
 */
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

int main(void)
{
    /* The pipe hands on every descriptor of the program, its TCP listener among them; a card
     * keeps none of them, so a new program can listen on that port once this one has ended. */
    for (int fd = 3; fd < 1024; fd++)
        close(fd);
    const char *path = getenv("SIMULATED_SOUNDCARD");
    FILE *out = fopen(path && *path ? path : "/dev/null", "ab");
    char block[8820];
    size_t n;
    if (!out) return 1;
    while ((n = fread(block, 1, sizeof block, stdin)) > 0) {
        fwrite(block, 1, n, out);
        fflush(out);
        usleep(100000);
    }
    fclose(out);
    return 0;
}
