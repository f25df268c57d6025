/*
 * LD_PRELOAD shim for the serial stand-in: a pseudo-terminal has no modem lines, so the
 * TIOCMBIS, TIOCMBIC, TIOCMSET and TIOCMGET calls made when a port opens with DtrEnable or
 * RtsEnable fail with "Inappropriate ioctl for device". This lets those four succeed when the
 * real call fails (TIOCMGET then reports CTS, DSR and CD); every other call goes through.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real) real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int saved = errno;
    int rc = real(fd, request, arg);
    if (rc == -1 && (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMSET || request == TIOCMGET)) {
        if (request == TIOCMGET && arg) *(int *)arg = TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        errno = saved;
        return 0;
    }
    return rc;
}
