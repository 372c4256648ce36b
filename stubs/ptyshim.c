/*
 * Stand-in for the modem lines of a serial printer's port, for a pty made by socat.
 *
 * Mono's SerialPort.Open asks the port for its modem lines (TIOCMGET and friends); a pty has
 * none and answers "Inappropriate ioctl for device". Loaded with LD_PRELOAD, this library lets
 * every other ioctl through and answers the modem-line requests that fail with ENOTTY by keeping
 * the lines itself, so the port opens and the bytes flow through the pty as they would through
 * a cable.
 *
 * build: cc -shared -fPIC -o libptyshim.so ptyshim.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == 0 || errno != ENOTTY)
        return result;
    switch (request) {
    case TIOCMGET:
        *(int *)arg = lines;
        return 0;
    case TIOCMSET:
        lines = *(int *)arg;
        return 0;
    case TIOCMBIS:
        lines |= *(int *)arg;
        return 0;
    case TIOCMBIC:
        lines &= ~*(int *)arg;
        return 0;
    default:
        return result;
    }
}
