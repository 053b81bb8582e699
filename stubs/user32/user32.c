/* Stand-in for Windows' user32.dll, loaded by Mono for DllImport("user32.dll"): FindWindow and
 * SendMessage over a table of windows that stand-ins register (RegisterWindow), calling the
 * registered window procedure as SendMessage does. Handles are small ints, as the add-in keeps them. */
#include <string.h>

typedef int (*WndProc)(int hwnd, unsigned int msg, int wParam, void *lParam);

#define MAX_WINDOWS 32

static struct { int hwnd; char cls[128]; char title[128]; WndProc proc; } windows[MAX_WINDOWS];
static int next_hwnd = 0x10000;

int RegisterWindow(const char *cls, const char *title, WndProc proc)
{
    for (int i = 0; i < MAX_WINDOWS; i++) {
        if (windows[i].hwnd == 0) {
            windows[i].hwnd = next_hwnd++;
            strncpy(windows[i].cls, cls ? cls : "", sizeof windows[i].cls - 1);
            strncpy(windows[i].title, title ? title : "", sizeof windows[i].title - 1);
            windows[i].proc = proc;
            return windows[i].hwnd;
        }
    }
    return 0;
}

void UnregisterWindow(int hwnd)
{
    for (int i = 0; i < MAX_WINDOWS; i++)
        if (windows[i].hwnd == hwnd)
            memset(&windows[i], 0, sizeof windows[i]);
}

int FindWindow(const char *cls, const char *title)
{
    for (int i = 0; i < MAX_WINDOWS; i++)
        if (windows[i].hwnd != 0 && (!cls || strcmp(cls, windows[i].cls) == 0) && (!title || strcmp(title, windows[i].title) == 0))
            return windows[i].hwnd;
    return 0;
}

int SendMessage(int hwnd, unsigned int msg, int wParam, void *lParam)
{
    for (int i = 0; i < MAX_WINDOWS; i++)
        if (hwnd != 0 && windows[i].hwnd == hwnd)
            return windows[i].proc(hwnd, msg, wParam, lParam);
    return 0;
}
