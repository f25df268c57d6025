/*
 * LD_PRELOAD shim for the serial stand-in. A pseudo-terminal has no modem lines and no parity:
 * - the TIOCMBIS, TIOCMBIC, TIOCMSET and TIOCMGET calls made when a port opens with DtrEnable or
 *   RtsEnable fail with "Inappropriate ioctl for device"; here they succeed when the real call
 *   fails (TIOCMGET then reports CTS, DSR and CD);
 * - the kernel may drop PARENB/PARODD from tcsetattr on a pty, and tcsetattr then fails, so .NET
 *   refuses to open the port; here such a tcsetattr succeeds when all but the parity was applied,
 *   and tcgetattr on a pty reports back the parity last set.
 * Every other call goes through unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>

#define MAX_FD 4096
#define PARITY_BITS (PARENB | PARODD)

static tcflag_t parity[MAX_FD];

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

/* Pseudo-terminal slaves (/dev/pts/N) have majors 136 to 143. */
static int isPty(int fd)
{
    struct stat st;
    return fd >= 0 && fd < MAX_FD && fstat(fd, &st) == 0 && S_ISCHR(st.st_mode)
        && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int tcgetattr(int fd, struct termios *t)
{
    static int (*real)(int, struct termios *);
    if (!real) real = (int (*)(int, struct termios *))dlsym(RTLD_NEXT, "tcgetattr");
    int rc = real(fd, t);
    if (rc == 0 && isPty(fd)) t->c_cflag = (t->c_cflag & ~PARITY_BITS) | parity[fd];
    return rc;
}

int tcsetattr(int fd, int action, const struct termios *t)
{
    static int (*real)(int, int, const struct termios *);
    if (!real) real = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    int saved = errno;
    int rc = real(fd, action, t);
    if (!isPty(fd)) return rc;
    if (rc == -1) {
        struct termios now;
        if (tcgetattr(fd, &now) != 0 || (now.c_cflag & ~PARITY_BITS) != (t->c_cflag & ~PARITY_BITS)) return rc;
        errno = saved;
        rc = 0;
    }
    parity[fd] = t->c_cflag & PARITY_BITS;
    return rc;
}
