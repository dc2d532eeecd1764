/*
 * Stand-in for the serial line to the safety test apparatus (see SafetyTestApparatus.cs): the line
 * is a pseudo-terminal, which has no modem lines. Mono's serial port (System.IO.Ports, through
 * libMonoPosixHelper) sets DTR and RTS when it opens a port and takes a pseudo-terminal's refusal
 * of the modem-line request only in the form older kernels gave (EINVAL); this kernel answers
 * ENOTTY. set_signal here does what Mono's does and takes both; every other function of
 * libMonoPosixHelper comes from that library, which this one links.
 */
#include <errno.h>
#include <sys/ioctl.h>
#include <termios.h>

/* Mono's SerialSignal: Cd 1, Cts 2, Dsr 4, Dtr 8, Rts 16. */
static int signal_code(int signal)
{
	switch (signal) {
	case 1: return TIOCM_CAR;
	case 2: return TIOCM_CTS;
	case 4: return TIOCM_DSR;
	case 8: return TIOCM_DTR;
	case 16: return TIOCM_RTS;
	default: return 0;
	}
}

int set_signal(int fd, int signal, int value)
{
	int signals, expected = signal_code(signal);
	if (ioctl(fd, TIOCMGET, &signals) == -1)
		return errno == EINVAL || errno == ENOTTY ? 1 : -1;
	if (((signals & expected) != 0) == (value != 0))
		return 1;
	signals = value ? signals | expected : signals & ~expected;
	return ioctl(fd, TIOCMSET, &signals) == -1 ? -1 : 1;
}
