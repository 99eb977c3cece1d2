/* Stand-in for Windows' user32.dll: GetLastInputInfo only, as MaschinenStoppIdleCmd calls it.
 * Built into libuser32.so (gcc -shared -fPIC user32.c -o libuser32.so -lX11 -lXss).
 * The Windows desktop session is stood in for by the X display named in DISPLAY (Xvfb): its
 * idle time comes from XScreenSaverQueryInfo, and dwTime is the time of the last input on the
 * clock that Mono's Environment.TickCount counts (CLOCK_MONOTONIC in milliseconds). */
#include <stdint.h>
#include <time.h>
#include <X11/Xlib.h>
#include <X11/extensions/scrnsaver.h>

typedef struct { uint32_t cbSize; uint32_t dwTime; } LASTINPUTINFO;

int GetLastInputInfo(LASTINPUTINFO *plii)
{
    Display *anzeige = XOpenDisplay(NULL);
    if (anzeige == NULL) return 0;
    XScreenSaverInfo *info = XScreenSaverAllocInfo();
    int ok = info != NULL && XScreenSaverQueryInfo(anzeige, DefaultRootWindow(anzeige), info);
    if (ok)
    {
        struct timespec jetzt;
        clock_gettime(CLOCK_MONOTONIC, &jetzt);
        uint64_t ms = (uint64_t)jetzt.tv_sec * 1000 + jetzt.tv_nsec / 1000000;
        plii->dwTime = (uint32_t)(ms - info->idle);
    }
    if (info != NULL) XFree(info);
    XCloseDisplay(anzeige);
    return ok;
}
