/* Stand-in for the Win32 functions that the Windows platform calls through DllImport
 * (user32.dll, winmm.dll), which have no library on Linux. Mono maps the DLL names to this
 * library by dllmap (see 001_PlatformWin/PlatformWin.dll.config). This machine is a desktop with
 * no tablet hardware, no Win32 keyboard state and no MCI multimedia device. */
#include <string.h>

#define SM_TABLETPC 0x56
#define SM_CONVERTIBLESLATEMODE 0x2003
#define MCIERR_DEVICE_NOT_INSTALLED 306

/* user32: no metric is known here; SM_TABLETPC and SM_CONVERTIBLESLATEMODE report a plain desktop. */
int GetSystemMetrics(int index)
{
    (void)index;
    return 0;
}

/* user32: no key is reported as held down (high bit clear) or toggled. */
short GetKeyState(int key)
{
    (void)key;
    return 0;
}

/* winmm: every MCI command fails with "device not installed" and returns an empty string. */
int mciSendStringA(const char *command, char *returnString, int returnLength, void *callback)
{
    (void)command;
    (void)callback;
    if (returnString != 0 && returnLength > 0)
        returnString[0] = '\0';
    return MCIERR_DEVICE_NOT_INSTALLED;
}
