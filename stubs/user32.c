/* Stand-in for the Windows shell's user32.dll, built where Windows is missing: Mono loads it as
   libuser32.so for Native's calls. It keeps a small table of windows: Progman holding the icon view
   (SHELLDLL_DefView); message 0x052C sent to Progman makes a WorkerW, in the classic layout a
   top-level window right after Progman, in the raised one (OBRIRIO_SHELL=raised) a child of Progman
   beside the icon view. A handle it has not seen (the program's own forms) joins as a top-level
   popup when first used. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int (*EnumProc)(intptr_t window, intptr_t parameter);
typedef struct { intptr_t handle, parent; const char *cls; int style, exStyle; } Window;

static Window windows[256];
static int count, built;
static intptr_t next = 0x1000;
static char layout[64];

static Window *find(intptr_t handle) {
  for(int i = 0; i < count; i++) if(windows[i].handle == handle) return &windows[i];
  return NULL;
}

static Window *add(int index, intptr_t handle, intptr_t parent, const char *cls, int style) {
  memmove(&windows[index + 1], &windows[index], (count++ - index) * sizeof(Window));
  windows[index] = (Window){ handle, parent, cls, style, 0 };
  return &windows[index];
}

/* Builds the table anew whenever OBRIRIO_SHELL has changed since it was last built. */
static void build(void) {
  const char *wanted = getenv("OBRIRIO_SHELL");
  if(!wanted) wanted = "";
  if(built && !strcmp(wanted, layout)) return;
  built = 1;
  strncpy(layout, wanted, sizeof layout - 1);
  count = 0;
  add(0, next++, 0, "Progman", 0x10000000);
  add(1, next++, windows[0].handle, "SHELLDLL_DefView", 0x50000000);
}

static Window *window(intptr_t handle) {
  build();
  Window *found = find(handle);
  if(found || !handle || count == 256) return found;
  return add(count, handle, 0, "", (int)0x80000000);
}

intptr_t FindWindowEx(intptr_t parent, intptr_t after, const char *cls, const char *title) {
  build();
  int i = 0;
  if(after) while(i < count && windows[i++].handle != after);
  for(; i < count; i++)
    if(windows[i].parent == parent && (!cls || !strcmp(cls, windows[i].cls))) return windows[i].handle;
  return 0;
}

intptr_t FindWindow(const char *cls, const char *title) { return FindWindowEx(0, 0, cls, title); }

int EnumWindows(EnumProc callback, intptr_t parameter) {
  build();
  for(int i = 0; i < count; i++) if(!windows[i].parent && !callback(windows[i].handle, parameter)) break;
  return 1;
}

intptr_t SendMessageTimeout(intptr_t handle, unsigned msg, intptr_t wp, intptr_t lp, unsigned flags, unsigned timeout, intptr_t *result) {
  Window *target = window(handle);
  if(!target) return 0;
  *result = 0;
  if(msg == 0x052C && !strcmp(target->cls, "Progman") && !FindWindow("WorkerW", NULL) && !FindWindowEx(handle, 0, "WorkerW", NULL))
    add(2, next++, strcmp(layout, "raised") ? 0 : handle, "WorkerW", 0x10000000);
  return 1;
}

intptr_t SetParent(intptr_t handle, intptr_t parent) {
  Window *child = window(handle);
  if(!child || (parent && !find(parent))) return 0;
  intptr_t old = child->parent;
  child->parent = parent;
  return old;
}

intptr_t GetParent(intptr_t handle) {
  Window *found = window(handle);
  return found ? found->parent : 0;
}

int GetWindowLong(intptr_t handle, int index) {
  Window *found = window(handle);
  return !found ? 0 : index == -16 ? found->style : index == -20 ? found->exStyle : 0;
}

int SetWindowLong(intptr_t handle, int index, int value) {
  Window *found = window(handle);
  int old = GetWindowLong(handle, index);
  if(found && index == -16) found->style = value;
  if(found && index == -20) found->exStyle = value;
  return old;
}

/* Only a window with WS_EX_LAYERED takes layered attributes. */
int SetLayeredWindowAttributes(intptr_t handle, unsigned color, unsigned char alpha, unsigned flags) {
  Window *found = window(handle);
  return found && (found->exStyle & 0x00080000);
}

int SetWindowPos(intptr_t handle, intptr_t after, int x, int y, int width, int height, unsigned flags) { return window(handle) != NULL; }

/* Nothing here scales by DPI, so both calls only succeed. */
int SetProcessDpiAwarenessContext(intptr_t context) { return 1; }

int SetProcessDPIAware(void) { return 1; }
