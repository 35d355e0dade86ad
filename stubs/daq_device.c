/* Stand-in for one VK70xNMC DAQ card, for trying the programs without hardware.
 * Usage: daq_device [host [port]]  (127.0.0.1 and 8234 when not given).
 * Connects to the PC's server and takes one text line a command from it:
 * "MODE m s f", "INIT refvol bitmode sr rg1 rg2 rg3 rg4", "START", "STOP".
 * While sampling it sends sr points a second, each four int32 ADC codes
 * (a sine per channel); it exits when the server closes the connection. */
#include <arpa/inet.h>
#include <math.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <time.h>
#include <unistd.h>

static double now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec + t.tv_nsec / 1e9;
}

int main(int argc, char **argv)
{
    struct sockaddr_in a = {0};
    struct pollfd p;
    char line[256];
    int fd, n, len = 0, sr = 1000, bitmode = 24, sampling = 0;
    long long sent = 0;
    double start = 0;

    a.sin_family = AF_INET;
    a.sin_port = htons(argc > 2 ? atoi(argv[2]) : 8234);
    inet_pton(AF_INET, argc > 1 ? argv[1] : "127.0.0.1", &a.sin_addr);
    fd = socket(AF_INET, SOCK_STREAM, 0);
    if (connect(fd, (struct sockaddr *)&a, sizeof a) < 0) {
        perror("connect");
        return 1;
    }
    p.fd = fd;
    p.events = POLLIN;
    for (;;) {
        if (poll(&p, 1, 10) > 0) {
            n = recv(fd, line + len, sizeof line - 1 - len, 0);
            if (n <= 0)
                return 0;
            len += n;
            line[len] = 0;
            char *end;
            while ((end = strchr(line, '\n')) != NULL) {
                *end = 0;
                if (strcmp(line, "START") == 0) {
                    sampling = 1;
                    sent = 0;
                    start = now();
                } else if (strcmp(line, "STOP") == 0)
                    sampling = 0;
                else
                    sscanf(line, "INIT %*s %d %d", &bitmode, &sr);
                len -= end + 1 - line;
                memmove(line, end + 1, len + 1);
            }
        }
        if (!sampling)
            continue;
        int point[4];
        long long due = (long long)((now() - start) * sr);
        for (; sent < due; sent++) {
            for (int k = 0; k < 4; k++)
                point[k] = (int)ldexp(sin(2 * M_PI * 10 * sent / sr + k * M_PI / 2), bitmode - 2);
            if (send(fd, point, sizeof point, MSG_NOSIGNAL) != sizeof point)
                return 0;
        }
    }
}
