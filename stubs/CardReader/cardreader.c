/*
 * Stand-in for the card reader that 001_ReaderConfig configures (a device, not rebuilt). socat
 * serves its standard input and output as a pseudo-terminal (see start.sh). It holds one reader
 * configuration and answers the two frames Form1 sends:
 *   Get Config  AC 01 CA 00            -> AC 01 CA 01 00 00 <order<<4|suffix> <format> <prefix x10> <suffix x10>
 *   Save Config AC 01 CA 01 b4 b5 p[10] s[10] (26 bytes) -> stored, then the same report with bytes 4-5 = 00 66
 * Unused prefix and suffix positions are 0xFF, as Form1 writes them.
 * With CARD_READER_SPLIT=n set, each reply goes out as its first n bytes, then a 200 ms pause,
 * then the rest, as a real port may hand it over in pieces.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static unsigned char order_suffix = 0x01, format = 0x01, prefix[10], suffix[10];

static void report(unsigned char status)
{
    unsigned char reply[28] = { 0xAC, 0x01, 0xCA, 0x01, 0x00, status, order_suffix, format };
    memcpy(reply + 8, prefix, 10);
    memcpy(reply + 18, suffix, 10);
    const char *split = getenv("CARD_READER_SPLIT");
    size_t first = split ? (size_t)atoi(split) : 0;
    if (first > 0 && first < sizeof reply)
    {
        write(1, reply, first);
        usleep(200000);
    }
    else first = 0;
    write(1, reply + first, sizeof reply - first);
}

int main(void)
{
    unsigned char buffer[64];
    size_t length = 0;
    memset(prefix, 0xFF, 10);
    memset(suffix, 0xFF, 10);
    for (;;)
    {
        ssize_t count = read(0, buffer + length, sizeof buffer - length);
        if (count <= 0) return 0;
        length += (size_t)count;
        for (;;)
        {
            /* Bytes before a frame header are dropped. */
            size_t start = 0;
            while (start < length && buffer[start] != 0xAC) start++;
            memmove(buffer, buffer + start, length - start);
            length -= start;
            if (length < 4) break;
            if (buffer[1] != 0x01 || buffer[2] != 0xCA || buffer[3] > 0x01)
            {
                memmove(buffer, buffer + 1, --length);
                continue;
            }
            size_t frame = buffer[3] == 0x00 ? 4 : 26;
            if (length < frame) break;
            if (frame == 4)
            {
                report(0x00);
            }
            else
            {
                order_suffix = buffer[4];
                format = buffer[5];
                memcpy(prefix, buffer + 6, 10);
                memcpy(suffix, buffer + 16, 10);
                report(0x66);
            }
            memmove(buffer, buffer + frame, length - frame);
            length -= frame;
        }
    }
}
