/*
 * Stand-in for Windows' user32.dll, for running under Mono on Linux.
 * It holds every user32 function that the project declares with DllImport.
 * There is no window manager here: nothing is delivered, SendMessage and
 * PostMessage return 0. When USER32_STUB_LOG names a file, each of them
 * appends one line there: window, message, wParam, lParam and, for
 * WM_COPYDATA, the text it carries. SystemParametersInfo keeps the
 * foreground lock timeout that it is set to.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define WM_COPYDATA 0x004A

typedef struct {
    intptr_t dwData;
    int32_t cbData;
    void *lpData;
} COPYDATASTRUCT;

/* Same name, same id in every process: a hash of the name (passed as ANSI, the DllImport default) into 0xC000-0xFFFF. */
int RegisterWindowMessage(const char *name)
{
    uint32_t hash = 2166136261u;
    for (; name && *name; name++) {
        hash = (hash ^ (unsigned char)*name) * 16777619u;
    }
    return 0xC000 + (int)(hash % 0x4000);
}

static void put_utf8(FILE *f, const uint16_t *s, int max)
{
    for (int i = 0; i < max && s[i]; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < max && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        }
        if (c == '\n' || c == '\r') c = ' ';
        if (c < 0x80) fputc((int)c, f);
        else if (c < 0x800) { fputc(0xC0 | (c >> 6), f); fputc(0x80 | (c & 0x3F), f); }
        else if (c < 0x10000) { fputc(0xE0 | (c >> 12), f); fputc(0x80 | ((c >> 6) & 0x3F), f); fputc(0x80 | (c & 0x3F), f); }
        else { fputc(0xF0 | (c >> 18), f); fputc(0x80 | ((c >> 12) & 0x3F), f); fputc(0x80 | ((c >> 6) & 0x3F), f); fputc(0x80 | (c & 0x3F), f); }
    }
}

static intptr_t log_message(const char *kind, intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
    const char *path = getenv("USER32_STUB_LOG");
    if (path == NULL || *path == '\0') return 0;
    FILE *f = fopen(path, "a");
    if (f == NULL) return 0;
    fprintf(f, "%s hwnd=%ld msg=0x%X wParam=%ld lParam=%ld", kind, (long)hwnd, (unsigned)msg, (long)wparam, (long)lparam);
    if (msg == WM_COPYDATA && lparam != 0) {
        const COPYDATASTRUCT *cds = (const COPYDATASTRUCT *)lparam;
        fputs(" text=", f);
        if (cds->lpData != NULL) put_utf8(f, (const uint16_t *)cds->lpData, cds->cbData / 2);
    }
    fputc('\n', f);
    fclose(f);
    return 0;
}

intptr_t SendMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
    return log_message("SendMessage", hwnd, msg, wparam, lparam);
}

intptr_t PostMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
    return log_message("PostMessage", hwnd, msg, wparam, lparam);
}

/* No other windows exist: searches find none, and window calls do nothing. */
intptr_t FindWindowEx(intptr_t parent, intptr_t after, const void *cls, intptr_t title) { return 0; }
int GetClassName(intptr_t hwnd, uint16_t *buf, int max) { if (buf && max > 0) buf[0] = 0; return 0; }
intptr_t InvalidateRect(intptr_t hwnd, const void *rect, int erase) { return 1; }
int GetClientRect(intptr_t hwnd, int32_t *rect) { if (rect) memset(rect, 0, 4 * sizeof(int32_t)); return 0; }
int GetComboBoxInfo(intptr_t hwnd, void *info) { return 0; }
/* The only windows are the caller's own, so their process is the caller. */
intptr_t GetWindowThreadProcessId(intptr_t hwnd, uint32_t *pid) { if (pid) *pid = (uint32_t)getpid(); return 0; }
intptr_t GetForegroundWindow(void) { return 0; }
int AttachThreadInput(intptr_t from, intptr_t to, int attach) { return 0; }
/* The foreground lock timeout, from Windows' default: SPI_GETFOREGROUNDLOCKTIMEOUT (0x2000) writes it
 * through the pointer, SPI_SETFOREGROUNDLOCKTIMEOUT (0x2001) takes the value itself in its place. */
static int32_t foreground_lock_timeout = 200000;
int SystemParametersInfo(uint32_t action, uint32_t param, void *value, uint32_t ini)
{
    if (action == 0x2000 && value) *(int32_t *)value = foreground_lock_timeout;
    else if (action == 0x2001) foreground_lock_timeout = (int32_t)(intptr_t)value;
    else return 0;
    return 1;
}
int SetForegroundWindow(intptr_t hwnd) { return 1; }
intptr_t SetActiveWindow(intptr_t hwnd) { return 0; }
intptr_t GetFocus(void) { return 0; }
int SetWindowPos(intptr_t hwnd, intptr_t after, int x, int y, int cx, int cy, int flags) { return 1; }
int ShowWindowAsync(intptr_t hwnd, int cmd) { return 1; }
int IsIconic(intptr_t hwnd) { return 0; }
int GetKeyState(int key) { return 0; }
int CreateCaret(intptr_t hwnd, intptr_t bitmap, int width, int height) { return 1; }
int ShowCaret(intptr_t hwnd) { return 1; }
