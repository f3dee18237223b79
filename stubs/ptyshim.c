/* Preloaded into Mono (LD_PRELOAD) so that System.IO.Ports.SerialPort can open a pseudo-terminal, such as the
 * stand-in scale's: Mono sets the modem lines (DTR, RTS) when it opens a port, which a pty refuses. Those
 * calls succeed here; every other ioctl goes through as it is.
 *     gcc -shared -fPIC -o stubs/bin/ptyshim.so stubs/ptyshim.c -ldl  (dotnet build does it)
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    va_start(args, request);
    void *argument = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, argument);
    if (result == -1 && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)argument = 0;
        return 0;
    }
    return result;
}
