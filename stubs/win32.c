/* Stands in for the Windows DLLs (user32, kernel32, winmm, shell32, powrprof, shcore, shlwapi) under Mono,
   each call doing the plainest thing the program needs. */
#include <stdint.h>
#include <stdio.h>
#include <unistd.h>

#define ALIAS(name) __attribute__((alias(#name)))

typedef struct { int32_t x, y; } POINT;

/* user32 */
intptr_t SendMessageW(void *hwnd, uint32_t msg, intptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessage(void *hwnd, uint32_t msg, intptr_t wparam, intptr_t lparam) ALIAS(SendMessageW);
void *GetForegroundWindow(void) { return 0; }
void *GetWindow(void *hwnd, uint32_t cmd) { return 0; }
int GetWindowRect(void *hwnd, void *rect) { return 0; }
intptr_t GetWindowLong(void *hwnd, int index) { return 0; }
intptr_t GetWindowLongPtr(void *hwnd, int index) ALIAS(GetWindowLong);
void *FindWindowW(const uint16_t *cls, const uint16_t *title) { return 0; }
void *FindWindow(const uint16_t *cls, const uint16_t *title) ALIAS(FindWindowW);
void *MonitorFromPoint(POINT pt, uint32_t flags) { return (void *)1; }
int HideCaret(void *hwnd) { return 1; }
int SetWindowTextW(void *hwnd, const uint16_t *text) { return 1; }
int SetWindowText(void *hwnd, const uint16_t *text) ALIAS(SetWindowTextW);
void *CreatePopupMenu(void) { return 0; }
int DestroyMenu(void *hmenu) { return 0; }
int TrackPopupMenuEx(void *hmenu, uint32_t flags, int x, int y, void *hwnd, void *params) { return 0; }

/* kernel32 */
static uint32_t last_error;
void SetLastError(uint32_t err) { last_error = err; }
uint32_t GetLastError(void) { return last_error; }
uint32_t FormatMessageW(uint32_t flags, const void *src, uint32_t id, uint32_t lang, uint16_t *buf, uint32_t size, void *args) { return 0; }
uint32_t FormatMessage(uint32_t flags, const void *src, uint32_t id, uint32_t lang, uint16_t *buf, uint32_t size, void *args) ALIAS(FormatMessageW);
uint32_t GetCurrentProcessId(void) { return (uint32_t)getpid(); }

/* winmm */
int PlaySoundW(const uint16_t *name, void *hmod, uint32_t flags)
{
  fputs("PlaySound: ", stderr);
  if (!name) fputs("(null)", stderr);
  else for (; *name; name++) {
    uint32_t c = *name;
    if (c >= 0xD800 && c < 0xDC00 && name[1] >= 0xDC00 && name[1] < 0xE000)
      c = 0x10000 + ((c - 0xD800) << 10) + (*++name - 0xDC00);
    if (c < 0x80) fputc(c, stderr);
    else if (c < 0x800) fprintf(stderr, "%c%c", 0xC0 | c >> 6, 0x80 | (c & 0x3F));
    else if (c < 0x10000) fprintf(stderr, "%c%c%c", 0xE0 | c >> 12, 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
    else fprintf(stderr, "%c%c%c%c", 0xF0 | c >> 18, 0x80 | (c >> 12 & 0x3F), 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
  }
  fputc('\n', stderr);
  fflush(stderr);
  return 1;
}
int PlaySound(const uint16_t *name, void *hmod, uint32_t flags) ALIAS(PlaySoundW);

/* shell32 */
int SHObjectPropertiesW(void *hwnd, uint32_t type, const uint16_t *obj, const uint16_t *page) { return 0; }
int SHObjectProperties(void *hwnd, uint32_t type, const uint16_t *obj, const uint16_t *page) ALIAS(SHObjectPropertiesW);
int32_t SHParseDisplayName(const uint16_t *name, void *bc, void **pidl, uint32_t in, uint32_t *out)
{
  *pidl = 0;
  if (out) *out = 0;
  return (int32_t)0x80004005;
}
int32_t SHBindToParent(const void *pidl, const void *iid, void **ppv, const void **last)
{
  *ppv = 0;
  if (last) *last = 0;
  return (int32_t)0x80004005;
}

/* powrprof */
uint32_t PowerRegisterSuspendResumeNotification(uint32_t flags, void *recipient, void **handle) { *handle = (void *)1; return 0; }
uint32_t PowerUnregisterSuspendResumeNotification(void *handle) { return 0; }

/* shcore */
int32_t GetDpiForMonitor(void *hmon, int type, uint32_t *x, uint32_t *y) { *x = *y = 96; return 0; }

/* shlwapi */
int32_t AssocQueryStringW(uint32_t flags, int str, const uint16_t *assoc, const uint16_t *extra, uint16_t *out, uint32_t *len) { return (int32_t)0x80070483; }
int32_t AssocQueryString(uint32_t flags, int str, const uint16_t *assoc, const uint16_t *extra, uint16_t *out, uint32_t *len) ALIAS(AssocQueryStringW);
