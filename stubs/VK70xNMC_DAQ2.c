/* Stand-in for the maker's Windows-only VK70xNMC_DAQ2.dll, written from the calls
 * that the two programs make; Mono loads it as libVK70xNMC_DAQ2.so.
 * A TCP server that accepts DAQ cards (see daq_device.c), sends them one text line
 * a command, and keeps the points each card sends, four int32 ADC codes a point,
 * converted to volts. A card's mci is its index among the cards connected now. */
#include <math.h>
#include <netinet/in.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

#define MAX_CARDS 64

typedef struct {
    int fd;
    double refvol;
    int bitmode;
    double *points; /* 4 doubles a point */
    int npoints, cap;
} Card;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Card *cards[MAX_CARDS];
static int ncards;
static int listen_fd = -1, listen_port;
static pthread_t accept_thread;
static long long rx_bytes;

static void *card_reader(void *arg)
{
    Card *c = arg;
    unsigned char raw[4096 + 16];
    int have = 0, n, i, k;
    while ((n = recv(c->fd, raw + have, 4096, 0)) > 0) {
        have += n;
        pthread_mutex_lock(&lock);
        rx_bytes += n;
        for (i = 0; i + 16 <= have; i += 16) {
            if (c->npoints == c->cap) {
                c->cap = c->cap ? c->cap * 2 : 1024;
                c->points = realloc(c->points, sizeof(double) * 4 * c->cap);
            }
            for (k = 0; k < 4; k++) {
                int code;
                memcpy(&code, raw + i + 4 * k, 4);
                c->points[c->npoints * 4 + k] = ldexp(code * c->refvol, 1 - c->bitmode);
            }
            c->npoints++;
        }
        pthread_mutex_unlock(&lock);
        memmove(raw, raw + i, have - i);
        have -= i;
    }
    pthread_mutex_lock(&lock);
    for (i = 0; i < ncards && cards[i] != c; i++)
        ;
    memmove(cards + i, cards + i + 1, sizeof(Card *) * (ncards - i - 1));
    ncards--;
    pthread_mutex_unlock(&lock);
    close(c->fd);
    free(c->points);
    free(c);
    return NULL;
}

static void *card_acceptor(void *arg)
{
    int fd;
    pthread_t t;
    (void)arg;
    while ((fd = accept(listen_fd, NULL, NULL)) >= 0) {
        Card *c;
        pthread_mutex_lock(&lock);
        if (ncards == MAX_CARDS) {
            pthread_mutex_unlock(&lock);
            close(fd);
            continue;
        }
        c = cards[ncards++] = calloc(1, sizeof(Card));
        c->fd = fd;
        pthread_mutex_unlock(&lock);
        pthread_create(&t, NULL, card_reader, c);
        pthread_detach(t);
    }
    return NULL;
}

int Server_TCPOpen(int portnumber)
{
    struct sockaddr_in a = {0};
    int one = 1, fd;
    if (listen_fd >= 0)
        return -1;
    fd = socket(AF_INET, SOCK_STREAM, 0);
    setsockopt(fd, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
    a.sin_family = AF_INET;
    a.sin_addr.s_addr = htonl(INADDR_ANY);
    a.sin_port = htons(portnumber);
    if (bind(fd, (struct sockaddr *)&a, sizeof a) < 0 || listen(fd, 16) < 0) {
        close(fd);
        return -1;
    }
    listen_fd = fd;
    listen_port = portnumber;
    pthread_create(&accept_thread, NULL, card_acceptor, NULL);
    return 0;
}

int Server_TCPClose(int portnumber)
{
    int i, left;
    if (listen_fd < 0 || portnumber != listen_port)
        return -1;
    shutdown(listen_fd, SHUT_RDWR);
    pthread_join(accept_thread, NULL);
    close(listen_fd);
    listen_fd = -1;
    pthread_mutex_lock(&lock);
    for (i = 0; i < ncards; i++)
        shutdown(cards[i]->fd, SHUT_RDWR);
    pthread_mutex_unlock(&lock);
    do {
        usleep(1000);
        pthread_mutex_lock(&lock);
        left = ncards;
        pthread_mutex_unlock(&lock);
    } while (left > 0);
    return 0;
}

int Server_Get_ConnectedClientNumbers(int *cnum)
{
    pthread_mutex_lock(&lock);
    *cnum = ncards;
    pthread_mutex_unlock(&lock);
    return 0;
}

int Server_Get_RxTotoalBytes(int *totalbytesnum, int clrflag)
{
    pthread_mutex_lock(&lock);
    *totalbytesnum = (int)rx_bytes;
    if (clrflag == 1)
        rx_bytes = 0;
    pthread_mutex_unlock(&lock);
    return 0;
}

/* Sends one command line to card mci, with the lock held; -1 when there is no such card. */
static int send_locked(int mci, const char *line)
{
    size_t len = strlen(line);
    if (mci < 0 || mci >= ncards || send(cards[mci]->fd, line, len, MSG_NOSIGNAL) != (ssize_t)len)
        return -1;
    return 0;
}

static int send_command(int mci, const char *line)
{
    int res;
    pthread_mutex_lock(&lock);
    res = send_locked(mci, line);
    pthread_mutex_unlock(&lock);
    return res;
}

int VK70xNMC_Set_SystemMode(int mci, int modelval, int samplemethod, int sdfilefmt)
{
    char line[64];
    snprintf(line, sizeof line, "MODE %d %d %d\n", modelval, samplemethod, sdfilefmt);
    return send_command(mci, line);
}

int VK70xNMC_Initialize(int mci, double refvol, int bitmode, int sr, int volrg15, int volrg26, int volrg37, int volrg48)
{
    char line[128];
    int res;
    snprintf(line, sizeof line, "INIT %g %d %d %d %d %d %d\n", refvol, bitmode, sr, volrg15, volrg26, volrg37, volrg48);
    pthread_mutex_lock(&lock);
    res = send_locked(mci, line);
    if (res == 0) {
        cards[mci]->refvol = refvol;
        cards[mci]->bitmode = bitmode;
    }
    pthread_mutex_unlock(&lock);
    return res;
}

int VK70xNMC_StartSampling(int mci)
{
    return send_command(mci, "START\n");
}

int VK70xNMC_StopSampling(int mci)
{
    return send_command(mci, "STOP\n");
}

int VK70xNMC_GetFourChannel(int mci, double *adcbuffer, int rsamplenum)
{
    int n;
    Card *c;
    pthread_mutex_lock(&lock);
    if (mci < 0 || mci >= ncards) {
        pthread_mutex_unlock(&lock);
        return -1;
    }
    c = cards[mci];
    n = c->npoints < rsamplenum ? c->npoints : rsamplenum;
    memcpy(adcbuffer, c->points, sizeof(double) * 4 * n);
    memmove(c->points, c->points + 4 * n, sizeof(double) * 4 * (c->npoints - n));
    c->npoints -= n;
    pthread_mutex_unlock(&lock);
    return n;
}
