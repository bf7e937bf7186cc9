/*
 * Stand-in for the native SSD device engine "engine.dll" used by DorsaLia.
 *
 * Mono loads it as libengine.so from beside the .exe.  Instead of talking to
 * real hardware it reads its drives from a text file (see drives.txt for the
 * format) and does the work on that in-memory state.
 *
 * Build: gcc -shared -fPIC -O2 -o libengine.so engine.c
 */
#define _POSIX_C_SOURCE 200809L

#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <sys/stat.h>
#include <sys/utsname.h>

/* ---- structures shared with the C# side (LayoutKind.Sequential) ---- */

typedef struct {
    char Model_Name[48];
    char Serial_Num[24];
    unsigned long long Num_Lba;
    char WWN[24];
    unsigned char IdentifyBuf[512];   /* 256 little-endian 16-bit ATA identify words */
} IdentifyDataInfoStruct;

typedef struct {
    int supported;      /* 1 = a supported drive, 0 = not supported */
    int devType;        /* 0 for every drive here */
    int portId;         /* the drive number N */
    int raidType;       /* 0 none, 1 hardware RAID member, 2 software RAID */
    char name[64];      /* \\.\PhysicalDriveN */
    IdentifyDataInfoStruct idInfo;
} device_list;

typedef struct {
    char driveName[8];       /* "C:" or "" when the volume has no letter */
    char VolumeName[64];     /* label */
    char fileSystemType[16]; /* "NTFS", "FAT32", ... */
    int type;                /* VDS volume type: 0 unknown, 10 simple, 11 span, 12 stripe, 13 mirror, 14 parity */
    unsigned long long TotalNumberOfBytes;
    unsigned long long TotalNumberOfFreeBytes;
} VolumeInfo;

typedef struct { int volumeIndex; unsigned long long ullSize; } RegionInfo; /* volumeIndex -1 = unallocated */

#define MAX_VOLUMES 32
#define MAX_REGIONS 64
typedef struct {
    unsigned long long size;
    int VolumeCount;
    VolumeInfo VolumeInfos[MAX_VOLUMES];
    int RegionCount;
    RegionInfo RegionInfos[MAX_REGIONS];
} DiskInfo;

typedef struct { int m_bIs64Bit; } SysInfo;
typedef struct { int number; char name[64]; } UsbDriveInfo;

/* ---- status codes ---- */

#define OK                          0
#define FAILED                      1
#define ERROR_FAILED_GET_INFORMATION 82
#define ERROR_FIRM_MAKE_USBBOOT     85
#define ERROR_FIRM_USB              86
#define ERROR_NO_SELECT_USB         87
#define ERROR_CREATE_FOLDER         93
#define ERROR_DEVICE_NOT_COMPATIBLE 94

/* ---- in-memory state ---- */

#define MAX_DRIVES 32
#define MAX_USB    16
#define BOOT_FILE  "PSID_REVERT_BOOT.TXT"

typedef struct {
    device_list dev;
    int sed, activated, system;
    char psid[64];
    int volumeCount;
    VolumeInfo volumes[MAX_VOLUMES];
    int regionCount;
    RegionInfo regions[MAX_REGIONS];
} Drive;

typedef struct {
    UsbDriveInfo info;
    char folder[256];
} UsbDrive;

static Drive    g_drives[MAX_DRIVES];
static int      g_driveCount;
static UsbDrive g_usb[MAX_USB];
static int      g_usbCount;
static int      g_is64Bit;
static int      g_selected = -1;

/* ---- small helpers ---- */

static void copy_str(char *dst, size_t size, const char *src)
{
    size_t n = strlen(src);
    if (n >= size)
        n = size - 1;
    memcpy(dst, src, n);
    dst[n] = '\0';
}

/* Trims leading and trailing white space in place. */
static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

/* Splits s at '|' into at most max trimmed fields; returns the count. */
static int split_fields(char *s, char **fields, int max)
{
    int n = 0;
    while (n < max) {
        char *bar = strchr(s, '|');
        if (bar)
            *bar = '\0';
        fields[n++] = trim(s);
        if (!bar)
            break;
        s = bar + 1;
    }
    return n;
}

static unsigned long long parse_ull(const char *s)
{
    return strtoull(s, NULL, 0);   /* decimal, or hex with 0x */
}

static int volume_type(const char *name)
{
    static const struct { const char *name; int type; } types[] = {
        { "simple", 10 }, { "span", 11 }, { "stripe", 12 },
        { "mirror", 13 }, { "parity", 14 }, { "unknown", 0 }
    };
    size_t i;
    for (i = 0; i < sizeof types / sizeof types[0]; i++)
        if (strcmp(name, types[i].name) == 0)
            return types[i].type;
    return 0;
}

static int raid_kind(const char *name)
{
    if (strcmp(name, "hardware") == 0) return 1;
    if (strcmp(name, "software") == 0) return 2;
    return 0;
}

static const char *raid_name(int kind)
{
    return kind == 1 ? "hardware" : kind == 2 ? "software" : "none";
}

static Drive *selected_drive(void)
{
    if (g_selected < 0 || g_selected >= g_driveCount)
        return NULL;
    return &g_drives[g_selected];
}

/* Copies a PSID keeping letters and digits only, upper-cased. */
static void normalize_psid(const char *in, char *out, size_t size)
{
    size_t n = 0;
    for (; *in && n + 1 < size; in++) {
        if (*in == '-' || *in == ' ')
            continue;
        out[n++] = (char)toupper((unsigned char)*in);
    }
    out[n] = '\0';
}

/* ---- drives file parsing ---- */

static void add_region(Drive *d, int volumeIndex, unsigned long long size)
{
    if (d->regionCount >= MAX_REGIONS)
        return;
    d->regions[d->regionCount].volumeIndex = volumeIndex;
    d->regions[d->regionCount].ullSize = size;
    d->regionCount++;
}

/* "key=value key=value ..." for the flags and system lines. */
static void parse_pairs(char *s, Drive *d)
{
    char *tok = strtok(s, " \t");
    for (; tok; tok = strtok(NULL, " \t")) {
        char *eq = strchr(tok, '=');
        if (!eq)
            continue;
        *eq++ = '\0';
        if (!d) {
            if (strcmp(tok, "64bit") == 0) g_is64Bit = atoi(eq) != 0;
        } else if (strcmp(tok, "supported") == 0) d->dev.supported = atoi(eq) != 0;
        else if (strcmp(tok, "sed") == 0)         d->sed = atoi(eq) != 0;
        else if (strcmp(tok, "activated") == 0)   d->activated = atoi(eq) != 0;
        else if (strcmp(tok, "system") == 0)      d->system = atoi(eq) != 0;
        else if (strcmp(tok, "raid") == 0)        d->dev.raidType = raid_kind(eq);
    }
}

/* "identify 76=0x070E 77=6 ..." */
static void parse_identify(char *s, Drive *d)
{
    char *tok = strtok(s, " \t");
    for (; tok; tok = strtok(NULL, " \t")) {
        char *eq = strchr(tok, '=');
        long word;
        unsigned long value;
        if (!eq)
            continue;
        *eq++ = '\0';
        word = strtol(tok, NULL, 10);
        value = strtoul(eq, NULL, 0);
        if (word < 0 || word > 255)
            continue;
        d->dev.idInfo.IdentifyBuf[2 * word]     = (unsigned char)(value & 0xFF);
        d->dev.idInfo.IdentifyBuf[2 * word + 1] = (unsigned char)((value >> 8) & 0xFF);
    }
}

static void parse_volume(char *s, Drive *d)
{
    char *f[6];
    VolumeInfo *v;
    if (split_fields(s, f, 6) < 6 || d->volumeCount >= MAX_VOLUMES)
        return;
    v = &d->volumes[d->volumeCount];
    copy_str(v->driveName, sizeof v->driveName, strcmp(f[0], "-") == 0 ? "" : f[0]);
    copy_str(v->VolumeName, sizeof v->VolumeName, f[1]);
    copy_str(v->fileSystemType, sizeof v->fileSystemType, f[2]);
    v->type = volume_type(f[3]);
    v->TotalNumberOfBytes = parse_ull(f[4]);
    v->TotalNumberOfFreeBytes = parse_ull(f[5]);
    add_region(d, d->volumeCount, v->TotalNumberOfBytes);
    d->volumeCount++;
}

static void parse_usb(char *s)
{
    char *f[3];
    UsbDrive *u;
    if (split_fields(s, f, 3) < 3 || g_usbCount >= MAX_USB)
        return;
    u = &g_usb[g_usbCount++];
    u->info.number = atoi(f[0]);
    copy_str(u->info.name, sizeof u->info.name, f[1]);
    copy_str(u->folder, sizeof u->folder, f[2]);
}

static Drive *new_drive(void)
{
    Drive *d;
    if (g_driveCount >= MAX_DRIVES)
        return NULL;
    d = &g_drives[g_driveCount];
    memset(d, 0, sizeof *d);
    d->dev.supported = 1;
    d->dev.portId = g_driveCount;
    g_driveCount++;
    return d;
}

static void parse_line(char *line, Drive **cur, const char *path, int lineNo)
{
    char *key = trim(line), *rest;
    Drive *d = *cur;

    if (*key == '\0' || *key == '#')
        return;
    rest = key;
    while (*rest && !isspace((unsigned char)*rest))
        rest++;
    if (*rest)
        *rest++ = '\0';
    rest = trim(rest);

    if (strcmp(key, "drive") == 0) { *cur = new_drive(); return; }
    if (strcmp(key, "system") == 0) { parse_pairs(rest, NULL); return; }
    if (strcmp(key, "usb") == 0) { parse_usb(rest); return; }
    if (!d) {
        fprintf(stderr, "engine stand-in: %s:%d: '%s' outside a drive, ignored\n", path, lineNo, key);
        return;
    }
    if (strcmp(key, "model") == 0)
        copy_str(d->dev.idInfo.Model_Name, sizeof d->dev.idInfo.Model_Name, rest);
    else if (strcmp(key, "serial") == 0)
        copy_str(d->dev.idInfo.Serial_Num, sizeof d->dev.idInfo.Serial_Num, rest);
    else if (strcmp(key, "wwn") == 0)
        copy_str(d->dev.idInfo.WWN, sizeof d->dev.idInfo.WWN, rest);
    else if (strcmp(key, "lba") == 0)
        d->dev.idInfo.Num_Lba = parse_ull(rest);
    else if (strcmp(key, "port") == 0)
        d->dev.portId = atoi(rest);
    else if (strcmp(key, "psid") == 0)
        copy_str(d->psid, sizeof d->psid, rest);
    else if (strcmp(key, "flags") == 0)
        parse_pairs(rest, d);
    else if (strcmp(key, "identify") == 0)
        parse_identify(rest, d);
    else if (strcmp(key, "volume") == 0)
        parse_volume(rest, d);
    else if (strcmp(key, "unallocated") == 0)
        add_region(d, -1, parse_ull(rest));
    else
        fprintf(stderr, "engine stand-in: %s:%d: unknown keyword '%s', ignored\n", path, lineNo, key);
}

/* ---- exported functions ---- */

int OpenMiddelLayer(const char *installDir, const char *serverUrl, const char *company)
{
    char path[1024], line[1024];
    const char *env = getenv("DORSALIA_DRIVES");
    Drive *cur = NULL;
    FILE *f;
    int lineNo = 0, i;

    (void)serverUrl;
    (void)company;

    if (env && *env) {
        copy_str(path, sizeof path, env);
    } else {
        const char *dir = installDir ? installDir : "";
        size_t n = strlen(dir);
        const char *sep = (n == 0 || dir[n - 1] == '/' || dir[n - 1] == '\\') ? "" : "/";
        snprintf(path, sizeof path, "%s%sdrives.txt", dir, sep);
    }

    g_driveCount = 0;
    g_usbCount = 0;
    g_is64Bit = 1;
    g_selected = -1;

    f = fopen(path, "r");
    if (!f) {
        fprintf(stderr, "engine stand-in: cannot read drives file '%s'\n", path);
        return FAILED;
    }
    while (fgets(line, sizeof line, f))
        parse_line(line, &cur, path, ++lineNo);
    fclose(f);

    for (i = 0; i < g_driveCount; i++)
        snprintf(g_drives[i].dev.name, sizeof g_drives[i].dev.name,
                 "\\\\.\\PhysicalDrive%d", g_drives[i].dev.portId);
    return OK;
}

int ScanDevices(void)
{
    return g_driveCount;
}

int GetDeviceInfo(int index, device_list *out)
{
    if (index < 0 || index >= g_driveCount || !out)
        return ERROR_FAILED_GET_INFORMATION;
    *out = g_drives[index].dev;
    return OK;
}

/* devType is not used for matching: every drive here has devType 0. */
int SelectDevicebyDriveNum(int devType, int portId)
{
    int i;
    (void)devType;
    for (i = 0; i < g_driveCount; i++) {
        if (g_drives[i].dev.portId == portId) {
            g_selected = i;
            return i;
        }
    }
    g_selected = -1;
    return -1;
}

int GetDiskInfo(DiskInfo *out)
{
    Drive *d = selected_drive();
    if (!d || !out)
        return ERROR_FAILED_GET_INFORMATION;
    memset(out, 0, sizeof *out);
    out->size = d->dev.idInfo.Num_Lba * 512ULL;
    out->VolumeCount = d->volumeCount;
    memcpy(out->VolumeInfos, d->volumes, sizeof(VolumeInfo) * (size_t)d->volumeCount);
    out->RegionCount = d->regionCount;
    memcpy(out->RegionInfos, d->regions, sizeof(RegionInfo) * (size_t)d->regionCount);
    return OK;
}

int GetSystemInformation(SysInfo *out)
{
    if (!out)
        return FAILED;
    out->m_bIs64Bit = g_is64Bit;
    return OK;
}

int IsDriveSED(void)
{
    Drive *d = selected_drive();
    return d ? d->sed : 0;
}

int IsActivatedSecurityDrive(void)
{
    Drive *d = selected_drive();
    return d ? d->activated : 0;
}

int IsSystemDrive(void)
{
    Drive *d = selected_drive();
    return d ? d->system : 0;
}

int PSIDRevert(const char *psid)
{
    Drive *d = selected_drive();
    char given[64], expected[64];

    if (!d)
        return ERROR_FAILED_GET_INFORMATION;
    if (!d->sed)
        return ERROR_DEVICE_NOT_COMPATIBLE;
    normalize_psid(psid ? psid : "", given, sizeof given);
    normalize_psid(d->psid, expected, sizeof expected);
    if (expected[0] == '\0' || strcmp(given, expected) != 0)
        return FAILED;

    /* Erase: no volumes left, the whole disk is one unallocated region. */
    memset(d->volumes, 0, sizeof d->volumes);
    d->volumeCount = 0;
    memset(d->regions, 0, sizeof d->regions);
    d->regionCount = 0;
    add_region(d, -1, d->dev.idInfo.Num_Lba * 512ULL);
    d->activated = 0;
    return OK;
}

int CreateUSBBootPSID(int usbNumber)
{
    char path[1024], date[64];
    const char *sep;
    struct stat st;
    UsbDrive *u = NULL;
    time_t now = time(NULL);
    size_t n;
    FILE *f;
    int i;

    for (i = 0; i < g_usbCount; i++)
        if (g_usb[i].info.number == usbNumber)
            u = &g_usb[i];
    if (!u)
        return ERROR_NO_SELECT_USB;
    if (stat(u->folder, &st) != 0 || !S_ISDIR(st.st_mode))
        return ERROR_FIRM_USB;

    n = strlen(u->folder);
    sep = (n > 0 && (u->folder[n - 1] == '/' || u->folder[n - 1] == '\\')) ? "" : "/";
    snprintf(path, sizeof path, "%s%s%s", u->folder, sep, BOOT_FILE);
    f = fopen(path, "w");
    if (!f)
        return ERROR_FIRM_MAKE_USBBOOT;
    strftime(date, sizeof date, "%Y-%m-%d %H:%M:%S", localtime(&now));
    fprintf(f, "DorsaLia PSID revert boot image (engine stand-in)\n");
    fprintf(f, "USB drive: %d %s\n", u->info.number, u->info.name);
    fprintf(f, "Created: %s\n", date);
    if (fclose(f) != 0)
        return ERROR_FIRM_MAKE_USBBOOT;
    return OK;
}

int GenerateReport(const char *file)
{
    FILE *f;
    int i;

    if (!file || !(f = fopen(file, "w")))
        return ERROR_CREATE_FOLDER;
    fprintf(f, "index,model,serial,wwn,lba,supported,sed,activated,system,raid,volumes\n");
    for (i = 0; i < g_driveCount; i++) {
        const Drive *d = &g_drives[i];
        fprintf(f, "%d,%s,%s,%s,%llu,%d,%d,%d,%d,%s,%d\n", i,
                d->dev.idInfo.Model_Name, d->dev.idInfo.Serial_Num, d->dev.idInfo.WWN,
                d->dev.idInfo.Num_Lba, d->dev.supported, d->sed, d->activated,
                d->system, raid_name(d->dev.raidType), d->volumeCount);
    }
    return fclose(f) == 0 ? OK : ERROR_CREATE_FOLDER;
}

int GenerateMSINFOReport(const char *file)
{
    struct utsname un;
    FILE *f;
    int i;

    if (!file || !(f = fopen(file, "w")))
        return ERROR_CREATE_FOLDER;
    fprintf(f, "System information report (engine stand-in)\n");
    if (uname(&un) == 0)
        fprintf(f, "Machine: %s %s %s %s\n", un.sysname, un.nodename, un.release, un.machine);
    fprintf(f, "64-bit: %s\n", g_is64Bit ? "yes" : "no");
    fprintf(f, "Drives: %d\n", g_driveCount);
    for (i = 0; i < g_driveCount; i++)
        fprintf(f, "  Drive %d: %s, serial %s\n", g_drives[i].dev.portId,
                g_drives[i].dev.idInfo.Model_Name, g_drives[i].dev.idInfo.Serial_Num);
    fprintf(f, "USB drives: %d\n", g_usbCount);
    for (i = 0; i < g_usbCount; i++)
        fprintf(f, "  USB %d: %s\n", g_usb[i].info.number, g_usb[i].info.name);
    return fclose(f) == 0 ? OK : ERROR_CREATE_FOLDER;
}

int GetUSBDriveCount(void)
{
    return g_usbCount;
}

int GetUSBDriveInfo(int index, UsbDriveInfo *out)
{
    if (index < 0 || index >= g_usbCount || !out)
        return ERROR_FAILED_GET_INFORMATION;
    *out = g_usb[index].info;
    return OK;
}
