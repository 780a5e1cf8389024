/* A stand-in for the wireless M-Bus USB board's DLL, USB_WMBUS_SDK.dll, for running the program
 * without the board. It keeps the board's state in memory, so the program reads back what it set,
 * and reads the radio traffic a board would receive from a plain text file: wmbus_traffic.txt in
 * the working directory, or the file named by the environment variable WMBUS_TRAFFIC.
 *   F <frame hex, L to last CRC> <RSSI byte>            a frame for the sniffer, handed once
 *   M <meter ID hex> <RSSI dBm> <status 0-3> <reading>  the latest reading of a registered meter
 * Lines appended while the program runs are picked up. Byte layouts follow the callers in src.
 * Every export returns 0 for success. Windows: stdcall, names undecorated by USB_WMBUS_SDK.def. */
#define _DEFAULT_SOURCE /* usleep */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#ifdef _WIN32
#include <windows.h>
#define API uint32_t __stdcall
static SRWLOCK lk = SRWLOCK_INIT;
#define LOCK AcquireSRWLockExclusive(&lk)
#define UNLOCK ReleaseSRWLockExclusive(&lk)
#define NAP Sleep(10)
#else
#include <pthread.h>
#include <unistd.h>
#define API uint32_t
static pthread_mutex_t lk = PTHREAD_MUTEX_INITIALIZER;
#define LOCK pthread_mutex_lock(&lk)
#define UNLOCK pthread_mutex_unlock(&lk)
#define NAP usleep(10000)
#endif
#define FAIL 0x0B00 /* WMBUS_ERROR_STATUS_FAILS */
#define MAXM 25     /* meter IDs that fit the 200-byte GetGroupMembers buffer */

/* st[0..61] is the board control block (Set/GetBoardControlConfig); the single Set/Get pairs use
 * the same bytes. st[62..65] RSSI threshold, st[66] sleep mode, st[67..82] TRX calibration.
 * Boot: concentrator, T1, RF power 10.0, preamble 100, postamble 4, 115200 baud, RSSI -100. */
static uint8_t st[83] = {2, 0, 3, 0, 100, [26] = 100, [28] = 4, [56] = 0xC2, 1, [62] = 0x9C, 0xFF, 0xFF, 0xFF};
static time_t toff; /* board clock minus host clock */
static struct { uint8_t a[28], r[62]; } m[MAXM]; /* AddUpdateMeter record, ReadMeterData record */
static int nm;
static uint8_t sel[8];     /* meter chosen by AddUpdateMeter op 3 */
static uint8_t fr[200];    /* last sniffer frame with its trailer */
static int flen, fnew;
static long foff, moff;    /* how far the sniffer and the meter readings have read the file */

/* day, month, yy, [0,] second, minute, hour */
static void stamp(uint8_t *b, time_t t, int gap)
{
    struct tm *x = localtime(&t);
    uint8_t v[7] = {x->tm_mday, x->tm_mon + 1, x->tm_year % 100, 0, x->tm_sec, x->tm_min, x->tm_hour};
    memcpy(b, v, 3);
    memcpy(b + 3, v + 4 - gap, 3 + gap);
}

static void set_clock(const uint8_t *b)
{
    struct tm x = {0};
    x.tm_mday = b[0]; x.tm_mon = b[1] - 1; x.tm_year = b[2] + 100;
    x.tm_sec = b[4]; x.tm_min = b[5]; x.tm_hour = b[6]; x.tm_isdst = -1;
    toff = mktime(&x) - time(NULL);
}

static int find(const uint8_t *id)
{
    for (int i = 0; i < nm; i++)
        if (!memcmp(m[i].a + 2, id, 8)) return i;
    return -1;
}

static int hexv(int c) { return c >= '0' && c <= '9' ? c - '0' : (c |= 32) >= 'a' && c <= 'f' ? c - 'a' + 10 : -1; }

static void reading(const char *s)
{
    char id[24];
    double dbm;
    int status, k = (int)strlen(s), i, h;
    unsigned long long v;
    uint8_t b[8], *r;
    if (sscanf(s, "M %23s %lf %d %n", id, &dbm, &status, &k) < 3) return;
    v = strtoull(id, NULL, 16);
    for (i = 0; i < 8; i++) b[i] = (uint8_t)(v >> 8 * i);
    if ((i = find(b)) < 0) return;
    r = m[i].r;
    stamp(r + 12, time(NULL), 0);
    strncpy((char *)r + 18, s + k, 39);
    h = (int)(dbm * 10 + (dbm < 0 ? -0.5 : 0.5));
    for (i = 0; i < 4; i++) r[57 + i] = (uint8_t)(h >> 8 * i);
    r[61] = (uint8_t)status;
}

static int frame(const char *s)
{
    char hx[420];
    int rssi = 0, n = 0, h, l;
    if (sscanf(s, "F %419s %d", hx, &rssi) < 1) return 0;
    while (n < 193 && (h = hexv(hx[2 * n])) >= 0 && (l = hexv(hx[2 * n + 1])) >= 0) fr[n++] = (uint8_t)(h * 16 + l);
    if (hx[2 * n] || n < 12) return 0;
    stamp(fr + n, time(NULL), 0);
    fr[n + 6] = (uint8_t)rssi;
    flen = n + 7;
    return fnew = 1;
}

/* Handle the complete lines of kind 'M' (all) or 'F' (the next one) after *off. */
static void scan(long *off, int kind)
{
    const char *p = getenv("WMBUS_TRAFFIC");
    FILE *f = fopen(p ? p : "wmbus_traffic.txt", "rb");
    char ln[1024];
    if (!f) return;
    if (fseek(f, 0, SEEK_END) || ftell(f) < *off) *off = 0; /* rewritten shorter: start over */
    fseek(f, *off, SEEK_SET);
    while (fgets(ln, sizeof ln, f) && strchr(ln, '\n')) {
        *off = ftell(f);
        ln[strcspn(ln, "\r\n")] = 0;
        if (ln[0] != kind) continue;
        if (kind == 'M') reading(ln);
        else if (frame(ln)) break;
    }
    fclose(f);
}

#define PAIR(set, get, boff, soff, n, hdr)                                                   \
    API WMBUSAPI_##set(uint8_t *b) { LOCK; memcpy(st + soff, b + boff, n); UNLOCK; return 0; } \
    API WMBUSAPI_##get(uint8_t *b)                                                           \
    {                                                                                        \
        LOCK; memcpy(b + boff, st + soff, n);                                                \
        if (hdr) b[0] = st[0], b[1] = st[2]; /* device type, WM-Bus mode */                  \
        UNLOCK; return 0;                                                                    \
    }
PAIR(SetWMBusDeviceType, GetWMBusDeviceType, 0, 0, 1, 0)
PAIR(SetWMBusDeviceMode, GetWMBusDeviceMode, 0, 1, 1, 0)
PAIR(SetWMBusMode, GetWMBusMode, 0, 2, 2, 0)
PAIR(SetWmBusRfPower, GetWmBusRfPower, 2, 4, 4, 1)
PAIR(SetDataTimeIntervals, GetDataTimeIntervals, 2, 8, 8, 1)
PAIR(SetWMBusRespIntervals, GetWMBusRespIntervals, 2, 24, 2, 1)
PAIR(SetPrePostAmble_Length, GetPrePostAmble_Length, 2, 26, 3, 1)
PAIR(SetBoardMfgID, GetBoardMfgID, 0, 29, 8, 0)
PAIR(SetEncryptKey, GetEncryptKey, 8, 37, 17, 0)
PAIR(SetSerialPortParam, GetSerialPortParam, 0, 55, 6, 0)
PAIR(SetWmBusRSSI, GetWmBusRSSI, 2, 62, 4, 1)
PAIR(SetSleepModeConfig, GetSleepModeConfig, 0, 66, 1, 0)
PAIR(Set_TRX_CALIB_DATA, Get_TRX_CALIB_DATA, 2, 67, 16, 0)

API WMBUSAPI_SetBoardControlConfig(uint8_t *b) { LOCK; memcpy(st, b, 62); set_clock(b + 16); UNLOCK; return 0; }
API WMBUSAPI_GetBoardControlConfig(uint8_t *b) { LOCK; memcpy(b, st, 62); stamp(b + 16, time(NULL) + toff, 1); UNLOCK; return 0; }
API WMBUSAPI_SetTime(uint8_t *b) { LOCK; set_clock(b); UNLOCK; return 0; }
API WMBUSAPI_GetTime(uint8_t *b) { LOCK; stamp(b, time(NULL) + toff, 1); UNLOCK; return 0; }
/* The settings byte is control block [61]: LED/RSSI flags in bits 0-2, frame type A/B in bit 6/bit 7. */
API WMBUSAPI_SetBoardLEDRSSIConfig(uint8_t *b) { LOCK; st[61] = b[0]; UNLOCK; return 0; }
API WMBUSAPI_GetBoardLEDRSSIConfig(uint8_t *b) { LOCK; b[0] = st[61]; UNLOCK; return 0; }
API WMBUSAPI_SetFrameFormat(uint8_t *b) { LOCK; st[61] = (st[61] & 0x3F) | (b[0] ? 0x80 : 0x40); UNLOCK; return 0; }
API WMBUSAPI_GetFrameFormat(uint8_t *b) { LOCK; b[0] = st[61] >> 7; UNLOCK; return 0; }
API WMBUSAPI_GetCapability(uint8_t *b) { LOCK; b[0] = 0x10; memcpy(b + 1, st, 4); UNLOCK; return 0; }

/* [0]: 0 or 2 add or update the meter with ID [2..9] from [1..27], 1 delete it, 3 select it */
API WMBUSAPI_AddUpdateMeter(uint8_t *b)
{
    int i, rc = 0;
    LOCK;
    i = find(b + 2);
    if (b[0] == 0 || b[0] == 2) {
        if (i < 0 && nm < MAXM) memset(&m[i = nm++], 0, sizeof m[0]);
        if (i < 0) rc = FAIL;
        else memcpy(m[i].a, b, 28);
    } else if (b[0] == 1 && i >= 0) {
        memmove(&m[i], &m[i + 1], (--nm - i) * sizeof m[0]);
    } else if (b[0] == 3) {
        memcpy(sel, b + 2, 8);
    }
    UNLOCK;
    return rc;
}

API WMBUSAPI_ReadAttriAddUpdateMeter(uint8_t *b)
{
    int i;
    LOCK;
    if ((i = find(sel)) >= 0) memcpy(b + 1, m[i].a + 1, 27);
    UNLOCK;
    return i < 0 ? FAIL : 0;
}

/* group 0 means all meters */
API WMBUSAPI_GetGroupAttr(uint8_t *b, int32_t g)
{
    int n = 0;
    LOCK;
    for (int i = 0; i < nm; i++) n += !g || m[i].a[1] == g;
    b[1] = (uint8_t)n;
    UNLOCK;
    return 0;
}

API WMBUSAPI_GetGroupMembers(uint8_t *b, int32_t g, int32_t blocks)
{
    int k = 0;
    LOCK;
    for (int i = 0; i < nm; i++)
        if ((!g || m[i].a[1] == g) && 8 * k + 8 <= 61 * blocks) memcpy(b + 8 * k++, m[i].a + 2, 8);
    UNLOCK;
    return 0;
}

API WMBUSAPI_ReadMeterData(uint8_t *b, int32_t n)
{
    LOCK;
    scan(&moff, 'M');
    for (int i = 0; i < n && i < nm; i++) {
        uint8_t *p = b + 62 * i;
        memcpy(p, m[i].r, 62);
        p[2] = m[i].a[1];
        memcpy(p + 3, m[i].a + 2, 8);
        p[11] = m[i].a[10];
    }
    UNLOCK;
    return 0;
}

API WMBUSAPI_PollForEvent(uint8_t *b)
{
    int got;
    LOCK;
    if (!fnew) scan(&foff, 'F');
    if ((got = fnew)) b[1] = (uint8_t)flen, fnew = 0;
    b[0] = got ? 2 : 0;
    UNLOCK;
    if (!got) NAP;
    return 0;
}

API WMBUSAPI_GetWMBusFrame(uint8_t *b, int32_t len)
{
    LOCK;
    memcpy(b, fr, len < 0 ? 0 : len < flen ? len : flen);
    UNLOCK;
    return 0;
}

API WMBUSAPI_Open(void) { return 0; }
API WMUSAPI_TestReady(void) { return 0; }
API WMBUSAPI_RecieveCommandData(void) { return 0; }
API WMBUSAPI_SendCommandData(uint8_t c, uint8_t *cmd, uint8_t *d, int32_t n) { (void)c, (void)cmd, (void)d, (void)n; return 0; }
#define NOP(f) API WMBUSAPI_##f(uint8_t *b) { (void)b; return 0; }
NOP(ResetBoard) NOP(GetVersion) NOP(GetFirmwareVersion) NOP(GetHardwareVersion) NOP(GetHardwareType)
NOP(GetTempSenseParam) NOP(SetTempSenseParam) NOP(ReadSpecMeter) NOP(GetMeterList) NOP(UpdateMeterList)
NOP(FormMeterGroup) NOP(GetGroupMeterData) NOP(GetNVMConfig) NOP(SetNVMConfig) NOP(ReadMeterAuthReq)
NOP(RespMeterAuthReq) NOP(GetWMBusAppliDataType) NOP(SetWMBusAppliDataType)
