/* Stand-in for a serial port's modem lines and parity on a pseudo-terminal (LD_PRELOAD), so that
   Mono's SerialPort opens a socat pty: when the real calls refuse, ioctl TIOCMGET/TIOCMSET/TIOCMBIS/
   TIOCMBIC keeps the line bits here, and tcsetattr accepts the parity a pty drops. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>

static int lines;

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real)(int, unsigned long, void *);
	va_list ap;
	va_start(ap, request);
	void *arg = va_arg(ap, void *);
	va_end(ap);
	if (!real)
		real = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
	int rc = real(fd, request, arg);
	if (rc == 0 || errno != ENOTTY)
		return rc;
	int *bits = arg;
	switch (request)
	{
	case TIOCMGET: *bits = lines; return 0;
	case TIOCMSET: lines = *bits; return 0;
	case TIOCMBIS: lines |= *bits; return 0;
	case TIOCMBIC: lines &= ~*bits; return 0;
	}
	return rc;
}

/* glibc's tcsetattr applies the settings, then fails with EINVAL when the pty has cleared PARENB. */
int tcsetattr(int fd, int actions, const struct termios *t)
{
	static int (*real)(int, int, const struct termios *);
	if (!real)
		real = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
	int rc = real(fd, actions, t), bits;
	if (rc != 0 && errno == EINVAL && ioctl(fd, TIOCMGET, &bits) == 0 && (t->c_cflag & PARENB))
		return 0;
	return rc;
}
