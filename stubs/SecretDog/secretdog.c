/* Stand-in for the USB dongle's native library (Encrypt64/Encrypt32), which can't be had.
 * The plugged-in key is the file "secretdog.sn" beside this library: its first line is the
 * key's serial, read again on every call; no file means no key.
 * Build: gcc -shared -fPIC -o libEncrypt64.so secretdog.c */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>

static char serial[256];

/* Reads the serial into `serial`; returns its length, or -1 when no key is plugged in. */
static int read_serial(void)
{
    Dl_info info;
    char path[4096];
    if (!dladdr((void *)read_serial, &info) || !info.dli_fname)
        return -1;
    snprintf(path, sizeof path, "%s", info.dli_fname);
    char *slash = strrchr(path, '/');
    size_t folder = slash ? (size_t)(slash + 1 - path) : 0;
    snprintf(path + folder, sizeof path - folder, "secretdog.sn");
    FILE *file = fopen(path, "r");
    if (!file)
        return -1;
    if (!fgets(serial, sizeof serial, file))
        serial[0] = '\0';
    fclose(file);
    serial[strcspn(serial, "\r\n")] = '\0';
    return (int)strlen(serial);
}

/* The key's hardware value: -1 without a key. */
int IsEncodeProfVer(void)
{
    return read_serial() < 0 ? -1 : 1;
}

/* The hardware value when `number` is the plugged-in key's serial, else -1. */
int GetEncodeProfVerInfo(const char *number, int type)
{
    (void)type;
    return read_serial() >= 0 && number && strcmp(number, serial) == 0 ? 1 : -1;
}

/* Copies the serial into `number`; returns the number of keys found (0 or 1). */
int GetDogInfo(char *number, int type)
{
    (void)type;
    if (read_serial() < 0)
        return 0;
    strcpy(number, serial);
    return 1;
}

int GetDogInfoPtr(char *number, int type)
{
    return GetDogInfo(number, type);
}

/* The serial of the plugged-in key, NULL without one; `count` gets the number of keys. */
const char *GetDogInfoRet(int type, int *count)
{
    (void)type;
    *count = read_serial() < 0 ? 0 : 1;
    return *count ? serial : NULL;
}
