/*
 * Stand-in for the Windows display API (user32: EnumDisplayDevices, EnumDisplaySettings,
 * ChangeDisplaySettingsEx, EnumDisplayMonitors, GetMonitorInfo), which this machine lacks.
 * GALTETIX.exe.config maps User32.dll / user32.dll here. It answers from the description of the
 * simulated machine (stubs/machine.txt: $SIMULATED_MACHINE, else machine.txt in the working
 * folder): its adapters, each adapter's monitor, the monitor's modes and its first current mode.
 * A mode made current is written to "<machine file>.state", where the NVIDIA helper stand-in
 * writes too; monitors sit side by side from x = 0 in adapter order.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_ADAPTERS 8
#define MAX_MODES 64

typedef struct { int w, h, hz, bpp, interlaced; } mode_t_;

typedef struct {
    char name[32];
    char description[128];
    char monitor_id[64];
    char instance[64];
    mode_t_ modes[MAX_MODES];
    int mode_count;
    mode_t_ current;
} adapter_t;

static adapter_t adapters[MAX_ADAPTERS];
static int adapter_count;

static const char *machine_path(void)
{
    const char *p = getenv("SIMULATED_MACHINE");
    return (p && *p) ? p : "machine.txt";
}

static adapter_t *find_adapter(const char *name)
{
    for (int i = 0; i < adapter_count; i++)
        if (name && strcmp(adapters[i].name, name) == 0)
            return &adapters[i];
    return NULL;
}

static int read_mode(const char *text, mode_t_ *m)
{
    char scan[8] = "";
    memset(m, 0, sizeof *m);
    if (sscanf(text, "%d %d %d %d %7s", &m->w, &m->h, &m->hz, &m->bpp, scan) < 4)
        return 0;
    m->interlaced = scan[0] == 'i';
    return 1;
}

/* Reads the machine, then the current modes saved in its state file. */
static void load(void)
{
    char line[1024], state[1024], word[32], name[64];
    int n;
    FILE *f = fopen(machine_path(), "r");
    adapter_count = 0;
    if (!f) return;
    while (fgets(line, sizeof line, f)) {
        if (sscanf(line, "%31s %63s %n", word, name, &n) < 2) continue;
        line[strcspn(line, "\r\n")] = 0;
        if (strcmp(word, "adapter") == 0 && adapter_count < MAX_ADAPTERS) {
            adapter_t *a = &adapters[adapter_count++];
            memset(a, 0, sizeof *a);
            snprintf(a->name, sizeof a->name, "%s", name);
            snprintf(a->description, sizeof a->description, "%s", line + n);
            continue;
        }
        adapter_t *a = find_adapter(name);
        if (!a) continue;
        if (strcmp(word, "monitor") == 0)
            sscanf(line + n, "%63s %63s", a->monitor_id, a->instance);
        else if (strcmp(word, "mode") == 0 && a->mode_count < MAX_MODES && read_mode(line + n, &a->modes[a->mode_count]))
            a->mode_count++;
        else if (strcmp(word, "current") == 0)
            read_mode(line + n, &a->current);
    }
    fclose(f);

    snprintf(state, sizeof state, "%s.state", machine_path());
    f = fopen(state, "r");
    if (!f) return;
    while (fgets(line, sizeof line, f)) {
        if (sscanf(line, "%31s %63s %n", word, name, &n) < 2 || strcmp(word, "current") != 0) continue;
        adapter_t *a = find_adapter(name);
        if (a) read_mode(line + n, &a->current);
    }
    fclose(f);
}

static void save(void)
{
    char state[1024];
    snprintf(state, sizeof state, "%s.state", machine_path());
    FILE *f = fopen(state, "w");
    if (!f) return;
    for (int i = 0; i < adapter_count; i++) {
        mode_t_ *m = &adapters[i].current;
        fprintf(f, "current %s %d %d %d %d%s\n", adapters[i].name, m->w, m->h, m->hz, m->bpp, m->interlaced ? " i" : "");
    }
    fclose(f);
}

static int left_of(int index)
{
    int x = 0;
    for (int i = 0; i < index; i++) x += adapters[i].current.w;
    return x;
}

/* DISPLAY_DEVICE as the program marshals it: one byte a character. */
typedef struct {
    int cb;
    char DeviceName[32];
    char DeviceString[128];
    int StateFlags;
    char DeviceID[128];
    char DeviceKey[128];
} display_device;

#define ATTACHED_TO_DESKTOP 0x1
#define PRIMARY_DEVICE 0x4

int EnumDisplayDevices(const char *device, int devNum, display_device *dd, int flags)
{
    load();
    if (!device) {
        if (devNum < 0 || devNum >= adapter_count) return 0;
        adapter_t *a = &adapters[devNum];
        snprintf(dd->DeviceName, sizeof dd->DeviceName, "%s", a->name);
        snprintf(dd->DeviceString, sizeof dd->DeviceString, "%s", a->description);
        dd->StateFlags = ATTACHED_TO_DESKTOP | (devNum == 0 ? PRIMARY_DEVICE : 0);
        snprintf(dd->DeviceID, sizeof dd->DeviceID, "PCI\\VEN_0000&DEV_%04d", devNum + 1);
        snprintf(dd->DeviceKey, sizeof dd->DeviceKey, "\\Registry\\Machine\\System\\CurrentControlSet\\Control\\Video\\%04d", devNum);
        return 1;
    }
    adapter_t *a = find_adapter(device);
    if (!a || devNum != 0 || !a->monitor_id[0]) return 0;
    snprintf(dd->DeviceName, sizeof dd->DeviceName, "%s\\Monitor0", a->name);
    snprintf(dd->DeviceString, sizeof dd->DeviceString, "Generic PnP Monitor");
    dd->StateFlags = ATTACHED_TO_DESKTOP;
    if (flags & 1)
        snprintf(dd->DeviceID, sizeof dd->DeviceID, "\\\\?\\DISPLAY#%s#%s#{e6f07b5f-ee97-4a90-b076-33f57bf4eaa7}", a->monitor_id, a->instance);
    else
        snprintf(dd->DeviceID, sizeof dd->DeviceID, "MONITOR\\%s", a->monitor_id);
    dd->DeviceKey[0] = 0;
    return 1;
}

/* DEVMODE as the program lays it out (WindowsMode.DeviceMode). */
#define DM_BITSPERPEL 0x40000
#define DM_PELSWIDTH 0x80000
#define DM_PELSHEIGHT 0x100000
#define DM_DISPLAYFLAGS 0x200000
#define DM_DISPLAYFREQUENCY 0x400000
#define DM_POSITION 0x20
#define DM_INTERLACED 0x2

static void put_int(unsigned char *dm, int offset, int value) { memcpy(dm + offset, &value, 4); }
static int get_int(const unsigned char *dm, int offset) { int v; memcpy(&v, dm + offset, 4); return v; }

int EnumDisplaySettings(const char *device, int modeNum, unsigned char *dm)
{
    load();
    adapter_t *a = find_adapter(device);
    if (!a) return 0;
    mode_t_ *m;
    if (modeNum == -1) m = &a->current;
    else if (modeNum >= 0 && modeNum < a->mode_count) m = &a->modes[modeNum];
    else return 0;
    short size = 124;
    /* The two names (bytes 0-31 and 72-103) are left alone: Mono hands this structure over in
     * its managed layout, where those bytes hold the name references. */
    memset(dm + 32, 0, 40);
    memset(dm + 104, 0, 20);
    memcpy(dm + 36, &size, 2);
    put_int(dm, 40, DM_BITSPERPEL | DM_PELSWIDTH | DM_PELSHEIGHT | DM_DISPLAYFLAGS | DM_DISPLAYFREQUENCY | DM_POSITION);
    put_int(dm, 44, left_of((int)(a - adapters)));
    put_int(dm, 104, m->bpp);
    put_int(dm, 108, m->w);
    put_int(dm, 112, m->h);
    put_int(dm, 116, m->interlaced ? DM_INTERLACED : 0);
    put_int(dm, 120, m->hz);
    return 1;
}

#define DISP_CHANGE_SUCCESSFUL 0
#define DISP_CHANGE_BADMODE (-2)
#define DISP_CHANGE_BADPARAM (-5)

int ChangeDisplaySettingsEx(const char *device, unsigned char *dm, void *hwnd, unsigned flags, void *lparam)
{
    load();
    adapter_t *a = find_adapter(device);
    if (!a || !dm) return DISP_CHANGE_BADPARAM;
    int w = get_int(dm, 108), h = get_int(dm, 112), hz = get_int(dm, 120), bpp = get_int(dm, 104);
    int interlaced = (get_int(dm, 116) & DM_INTERLACED) != 0;
    for (int i = 0; i < a->mode_count; i++) {
        mode_t_ *m = &a->modes[i];
        if (m->w == w && m->h == h && m->hz == hz && m->bpp == bpp && m->interlaced == interlaced) {
            a->current = *m;
            save();
            return DISP_CHANGE_SUCCESSFUL;
        }
    }
    return DISP_CHANGE_BADMODE;
}

typedef struct { int left, top, right, bottom; } rect_t;
typedef int (*monitor_enum_proc)(void *monitor, void *hdc, rect_t *rect, void *data);

int EnumDisplayMonitors(void *hdc, void *clip, monitor_enum_proc callback, void *data)
{
    load();
    for (int i = 0; i < adapter_count; i++) {
        if (!adapters[i].monitor_id[0]) continue;
        rect_t r = { left_of(i), 0, left_of(i) + adapters[i].current.w, adapters[i].current.h };
        if (!callback((void *)(long)(i + 1), hdc, &r, data)) break;
    }
    return 1;
}

typedef struct {
    int cbSize;
    rect_t rcMonitor;
    rect_t rcWork;
    int dwFlags;
    char szDevice[32];
} monitor_info_ex;

int GetMonitorInfo(void *monitor, monitor_info_ex *mi)
{
    load();
    long i = (long)monitor - 1;
    if (i < 0 || i >= adapter_count) return 0;
    rect_t r = { left_of((int)i), 0, left_of((int)i) + adapters[i].current.w, adapters[i].current.h };
    mi->rcMonitor = r;
    mi->rcWork = r;
    mi->dwFlags = i == 0 ? 1 : 0;
    snprintf(mi->szDevice, sizeof mi->szDevice, "%s", adapters[i].name);
    return 1;
}
