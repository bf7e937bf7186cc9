/*
 * Stand-in for kernel32's SetDllDirectory, used by DorsaLia under mono on
 * Linux (the program's config maps kernel32.dll to libwinstub.so).
 *
 * Each call appends the path as one line to SetDllDirectory.log in the folder
 * named by $DORSALIA_RECORD_DIR (default: the current directory).
 *
 * Build: gcc -shared -fPIC -O2 -o libwinstub.so winstub.c
 */
#include <stdio.h>
#include <stdlib.h>

static int record(const char *path)
{
    const char *dir = getenv("DORSALIA_RECORD_DIR");
    char file[1024];
    FILE *f;

    snprintf(file, sizeof file, "%s/SetDllDirectory.log", (dir && *dir) ? dir : ".");
    f = fopen(file, "a");
    if (f) {
        fprintf(f, "%s\n", path ? path : "(null)");
        fclose(f);
    }
    return 1;
}

int SetDllDirectory(const char *path)  { return record(path); }
int SetDllDirectoryA(const char *path) { return record(path); }
int SetDllDirectoryW(const char *path) { return record(path); }
