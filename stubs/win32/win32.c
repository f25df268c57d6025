/*
 * Stand-in for the Windows DLLs that the libraries call (Kernel32.dll, winmm.dll, setupapi.dll).
 * Only the functions they use are here:
 *   Kernel32: QueryPerformanceCounter, QueryPerformanceFrequency (the monotonic clock), GetLastError.
 *   winmm:    timeBeginPeriod, timeEndPeriod (always succeed).
 *   setupapi: the device list calls, over the devices listed in the text file named by the
 *             environment variable SETUPAPI_DEVICES, one a line: "<instance ID> <class name>",
 *             such as "ROOT\PORTS\0000 Ports".
 * Mono reaches it through HART.dll.config and ProgRegData.dll.config; .NET through the copies
 * libKernel32.dll.so and libwinmm.dll.so in the output folder.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_PARAMETER 87
#define ERROR_NO_MORE_FILES 259
#define MAX_DEVICES 256
#define MAX_TEXT 256

typedef struct { unsigned int d1; unsigned short d2, d3; unsigned char d4[8]; } GUID;
typedef struct { unsigned int cbSize; GUID ClassGuid; unsigned int DevInst; void *Reserved; } SP_DEVINFO_DATA;

typedef struct {
    int count;
    char instance[MAX_DEVICES][MAX_TEXT];
    int cls[MAX_DEVICES];
} DEVICE_LIST;

static int lastError;
/* Class names seen so far; a class GUID is 0x4D36E000 + its index here. */
static char classes[MAX_DEVICES][MAX_TEXT];
static int classCount;

int QueryPerformanceFrequency(long long *freq) { *freq = 1000000000LL; return 1; }

int QueryPerformanceCounter(long long *count)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    *count = ts.tv_sec * 1000000000LL + ts.tv_nsec;
    return 1;
}

unsigned int timeBeginPeriod(unsigned int period) { (void)period; return 0; }

unsigned int timeEndPeriod(unsigned int period) { (void)period; return 0; }

int GetLastError(void) { return lastError; }

static int classIndex(const char *name)
{
    for (int i = 0; i < classCount; i++)
        if (strcmp(classes[i], name) == 0) return i;
    if (classCount >= MAX_DEVICES) return 0;
    snprintf(classes[classCount], MAX_TEXT, "%s", name);
    return classCount++;
}

void *SetupDiGetClassDevsEx(void *guid, const char *enumerator, void *hwnd, int flags, void *set,
                            const char *machine, void *reserved)
{
    DEVICE_LIST *list = calloc(1, sizeof(DEVICE_LIST));
    const char *path = getenv("SETUPAPI_DEVICES");
    FILE *f = path ? fopen(path, "r") : NULL;
    char line[2 * MAX_TEXT], id[MAX_TEXT], cls[MAX_TEXT];
    if (f) {
        while (list->count < MAX_DEVICES && fgets(line, sizeof line, f)) {
            if (sscanf(line, "%255s %255[^\r\n]", id, cls) != 2) continue;
            snprintf(list->instance[list->count], MAX_TEXT, "%s", id);
            list->cls[list->count++] = classIndex(cls);
        }
        fclose(f);
    }
    return list;
}

int SetupDiEnumDeviceInfo(DEVICE_LIST *list, int index, SP_DEVINFO_DATA *data)
{
    if (index < 0 || index >= list->count) { lastError = ERROR_NO_MORE_FILES; return 0; }
    memset(&data->ClassGuid, 0, sizeof(GUID));
    data->ClassGuid.d1 = 0x4D36E000u + list->cls[index];
    data->DevInst = index;
    return 1;
}

int SetupDiDestroyDeviceInfoList(DEVICE_LIST *list) { free(list); return 1; }

/* The two-call pattern: too small a buffer gives the size needed and fails. */
static int giveText(const char *text, char *buf, int size, int *required)
{
    int need = (int)strlen(text) + 1;
    if (required) *required = need;
    if (size < need) { lastError = ERROR_INSUFFICIENT_BUFFER; return 0; }
    memcpy(buf, text, need);
    return 1;
}

static const char *className(const GUID *guid)
{
    unsigned int i = guid->d1 - 0x4D36E000u;
    return (i < (unsigned int)classCount) ? classes[i] : NULL;
}

int SetupDiClassNameFromGuid(const GUID *guid, char *name, int size, int *required)
{
    const char *c = className(guid);
    if (!c) { lastError = ERROR_INVALID_PARAMETER; return 0; }
    return giveText(c, name, size, required);
}

int SetupDiGetClassDescription(const GUID *guid, char *descr, int size, int *required)
{
    return SetupDiClassNameFromGuid(guid, descr, size, required);
}

int SetupDiGetDeviceInstanceId(DEVICE_LIST *list, SP_DEVINFO_DATA *data, char *id, int size, int *required)
{
    if (data->DevInst >= (unsigned int)list->count) { lastError = ERROR_INVALID_PARAMETER; return 0; }
    return giveText(list->instance[data->DevInst], id, size, required);
}
