/*
 * CameraSdk: a plain stand-in for the native camera SDK that 003_CynoNia/src/SDK/RennoRexHandler.cs
 * imports from .\SDK_X64\ (AlvoViaSdkDll.dll, IVYCommonDll.dll, MsgPushRtl.dll, libJalvirexDesRtl.dll,
 * IvyCryptoRtl.dll). It is not that SDK and talks to no network: it stands for ONE camera on this
 * machine, so that the program's own code runs here. One library serves all five names (Mono maps
 * them with <dllmap> entries in CynoNia.dll.config).
 *
 * The camera is described by the JSON file named in the environment variable CAMERA_SDK_SETTINGS:
 *   { "address": "127.0.0.1", "port": 18800, "uid": "...", "mac": "...", "name": "...",
 *     "user": "admin", "password": "...", "devType": 0, "model": 0, "privilege": 2,
 *     "commands": { "<get id>": { reply }, "<set id>": "<get id>" },
 *     "cgi":      { "<get cmd>": { fields }, "<set cmd>": "<get cmd>" } }
 * Only a loopback address (127.x.x.x) is served. Without the file (or with another address) there is no
 * camera: discovery finds nothing and logins time out. The file is read at each call.
 * - Discovery returns the camera as one node; login succeeds with its user and password, else
 *   IVY_RESULT_USER_ACCOUNT_ERR (3); a handle aimed at another address/UID gets IVY_RESULT_TIMEOUT (-3).
 * - SendCommand answers a get id with its stored reply; a set id names its get id, and the JSON sent
 *   is merged (top-level fields) into that reply and written back to the file. DoCGI does the same with
 *   "cmd=<name>&field=value..." and answers <CGI_Result> XML. An id or name the file lacks gives
 *   IVY_RESULT_NOT_SUPPORT (-9).
 * - Live, talk and playback opens succeed on a logged-in handle; the camera sends no frames.
 * - IVYCommonDll's GetFVString* are hidden strings. Only A, B and C, the keys that parent and child
 *   processes share for their pipes (A seals the child's start values, B and C are AESHelper's default
 *   key and vector, with which the device user and password cross), get a value: letters and digits
 *   made at random from /dev/urandom once per run (32, 32 and 16 characters: an AES-256 key and the
 *   16-byte vector AESHelper takes), handed back as hex text as StringHelper.GetFVString reads it.
 *   A process takes its parent's value, inherited in the environment variable CAMERA_SDK_RUN_KEY
 *   with the parent's process id, or else makes its own at the first ask and puts it there, so the
 *   children it starts afterwards read the same (ChildProcessManager asks before it starts one).
 *   Nothing is fixed, stored or decoded; values sealed with these keys do not read back in the next
 *   run. CheckFVStatus and every other GetFVString* return false and write nothing.
 * - Everything else the SDK offers returns a plain failure (IVY_RESULT_FAILED) or zero.
 */
#include <arpa/inet.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

/* ALVOVIA_RESULT values as 003_CynoNia/src/SDK/ALVOVIA_Types.cs defines them. */
#define IVY_RESULT_SUCCESS           0
#define IVY_RESULT_FAILED           -1
#define IVY_RESULT_HANDLE_ERR       -2
#define IVY_RESULT_TIMEOUT          -3
#define IVY_RESULT_USER_ACCOUNT_ERR  3
#define IVY_RESULT_BAD_PARAMS       -5
#define IVY_RESULT_NOT_SUPPORT      -9
#define IVY_RESULT_TOO_LONG_STRING  -13

#define MAX_SESSIONS 64

/* Layouts as the C# side passes them (Pack = 1). */
#pragma pack(push, 1)
typedef struct
{
    char szUrl[256];
    unsigned short usPort;
} ALVOVIA_URL;

typedef struct
{
    unsigned int uType;
    unsigned int uVersion;
    unsigned int uIP;
    unsigned int uMask;
    unsigned int uGateway;
    unsigned int uDns;
    unsigned short usPort;
    unsigned short uDHCPEnable;
    char szName[64];
    char szMac[32];
    char szUid[64];
} ALVOVIA_DEV_NODE;

typedef struct
{
    int iType;
    int iChannel;
    unsigned int uTime;
    int iLenOfData;
    unsigned char data[1024];
} ALVOVIA_EVENT;

typedef struct
{
    int iType;
    int iChannel;
    unsigned int uTime;
    int iLenOfData;
    unsigned char data[4096];
} ALVOVIA_EVENT2;
#pragma pack(pop)

_Static_assert(sizeof(ALVOVIA_URL) == 258, "ALVOVIA_URL layout");
_Static_assert(sizeof(ALVOVIA_DEV_NODE) == 188, "ALVOVIA_DEV_NODE layout");

/* The camera, read from the settings file. */
typedef struct
{
    char szAddress[256];
    unsigned short usPort;
    char szUid[64];
    char szMac[32];
    char szName[64];
    char szUser[128];
    char szPassword[128];
    int nDevType;
    int nModel;
    int nPrivilege;
} CAMERA;

/* One handle made by ALVOVIA_CreateEx_*: where it aims and with which account. */
typedef struct
{
    int bInUse;
    int bLoggedIn;
    char szUrl[256];
    unsigned short usPort;
    char szUid[64];
    char szUser[128];
    char szPassword[128];
} SESSION;

static SESSION g_szSessions[MAX_SESSIONS];
static pthread_mutex_t g_objLock = PTHREAD_MUTEX_INITIALIZER;

/* ---------------------------------------------------------------- JSON text helpers */

/* A growing text buffer. */
typedef struct
{
    char *p;
    size_t n;
    size_t cap;
} BUF;

static void BufAdd(BUF *b, const char *s, size_t n)
{
    if (b->n + n + 1 > b->cap)
    {
        size_t cap = (b->cap ? b->cap * 2 : 256) + n;
        char *p = realloc(b->p, cap);
        if (!p)
        {
            return;
        }
        b->p = p;
        b->cap = cap;
    }
    memcpy(b->p + b->n, s, n);
    b->n += n;
    b->p[b->n] = '\0';
}

static void BufStr(BUF *b, const char *s)
{
    BufAdd(b, s, strlen(s));
}

static const char *SkipWs(const char *p, const char *e)
{
    while (p < e && (*p == ' ' || *p == '\t' || *p == '\r' || *p == '\n'))
    {
        p++;
    }
    return p;
}

/* p at the opening quote; returns the position after the closing one, or NULL. */
static const char *SkipString(const char *p, const char *e)
{
    for (p++; p < e; p++)
    {
        if (*p == '\\')
        {
            p++;
        }
        else if (*p == '"')
        {
            return p + 1;
        }
    }
    return NULL;
}

/* p at the start of a value; returns the position after it, or NULL. */
static const char *SkipValue(const char *p, const char *e)
{
    int nDepth = 0;
    if (p >= e)
    {
        return NULL;
    }
    if (*p == '"')
    {
        return SkipString(p, e);
    }
    if (*p != '{' && *p != '[')
    {
        while (p < e && !strchr(",}] \t\r\n", *p))
        {
            p++;
        }
        return p;
    }
    for (; p < e; p++)
    {
        if (*p == '"')
        {
            p = SkipString(p, e);
            if (!p)
            {
                return NULL;
            }
            p--;
        }
        else if (*p == '{' || *p == '[')
        {
            nDepth++;
        }
        else if ((*p == '}' || *p == ']') && --nDepth == 0)
        {
            return p + 1;
        }
    }
    return NULL;
}

/* One member of an object: the key's text (without quotes) and the value's span. */
typedef struct
{
    const char *pKey;
    size_t nKey;
    const char *pVal;
    const char *pValEnd;
} MEMBER;

/* Walks the members of the object at *pp (which starts at '{' on the first call). Returns 1 and
   fills m for each member, 0 at the end or on bad text. */
static int NextMember(const char **pp, const char *e, MEMBER *m)
{
    const char *p = SkipWs(*pp, e);
    if (p < e && (*p == '{' || *p == ','))
    {
        p = SkipWs(p + 1, e);
    }
    if (p >= e || *p != '"')
    {
        return 0;
    }
    m->pKey = p + 1;
    p = SkipString(p, e);
    if (!p)
    {
        return 0;
    }
    m->nKey = (size_t)(p - 1 - m->pKey);
    p = SkipWs(p, e);
    if (p >= e || *p != ':')
    {
        return 0;
    }
    m->pVal = SkipWs(p + 1, e);
    m->pValEnd = SkipValue(m->pVal, e);
    if (!m->pValEnd)
    {
        return 0;
    }
    *pp = SkipWs(m->pValEnd, e);
    return 1;
}

static int FindMember(const char *pObj, const char *e, const char *sKey, size_t nKey, MEMBER *m)
{
    const char *p = SkipWs(pObj, e);
    if (p >= e || *p != '{')
    {
        return 0;
    }
    while (NextMember(&p, e, m))
    {
        if (m->nKey == nKey && 0 == memcmp(m->pKey, sKey, nKey))
        {
            return 1;
        }
    }
    return 0;
}

/* Copies a JSON string value (without quotes, simple escapes undone) into s. */
static void CopyString(const MEMBER *m, char *s, size_t nSize)
{
    size_t n = 0;
    const char *p;
    if (m->pVal >= m->pValEnd || *m->pVal != '"')
    {
        return;
    }
    for (p = m->pVal + 1; p < m->pValEnd - 1 && n + 1 < nSize; p++)
    {
        if (*p == '\\' && p + 1 < m->pValEnd - 1)
        {
            p++;
            s[n++] = *p == 'n' ? '\n' : *p == 't' ? '\t' : *p;
        }
        else
        {
            s[n++] = *p;
        }
    }
    s[n] = '\0';
}

static void GetString(const char *pObj, const char *e, const char *sKey, char *s, size_t nSize)
{
    MEMBER m;
    s[0] = '\0';
    if (FindMember(pObj, e, sKey, strlen(sKey), &m))
    {
        CopyString(&m, s, nSize);
    }
}

static int GetInt(const char *pObj, const char *e, const char *sKey, int nDefault)
{
    MEMBER m;
    if (FindMember(pObj, e, sKey, strlen(sKey), &m) && m.pVal < m.pValEnd && *m.pVal != '"')
    {
        return (int)strtol(m.pVal, NULL, 10);
    }
    return nDefault;
}

/* The members of pOld, each replaced by pNew's member of the same key, then pNew's new members. */
static void MergeObjects(BUF *b, const char *pOld, const char *pOldEnd, const char *pNew, const char *pNewEnd)
{
    const char *p = pOld;
    MEMBER m, n;
    int bFirst = 1;
    BufStr(b, "{");
    if (pOld && *SkipWs(pOld, pOldEnd) == '{')
    {
        while (NextMember(&p, pOldEnd, &m))
        {
            BufStr(b, bFirst ? "\"" : ",\"");
            BufAdd(b, m.pKey, m.nKey);
            BufStr(b, "\":");
            if (FindMember(pNew, pNewEnd, m.pKey, m.nKey, &n))
            {
                BufAdd(b, n.pVal, (size_t)(n.pValEnd - n.pVal));
            }
            else
            {
                BufAdd(b, m.pVal, (size_t)(m.pValEnd - m.pVal));
            }
            bFirst = 0;
        }
    }
    p = pNew;
    while (NextMember(&p, pNewEnd, &n))
    {
        if (pOld && FindMember(pOld, pOldEnd, n.pKey, n.nKey, &m))
        {
            continue;
        }
        BufStr(b, bFirst ? "\"" : ",\"");
        BufAdd(b, n.pKey, n.nKey);
        BufStr(b, "\":");
        BufAdd(b, n.pVal, (size_t)(n.pValEnd - n.pVal));
        bFirst = 0;
    }
    BufStr(b, "}");
}

/* ---------------------------------------------------------------- settings file */

static char *ReadSettings(size_t *pnLen)
{
    const char *sPath = getenv("CAMERA_SDK_SETTINGS");
    FILE *f;
    char *p;
    long nLen;
    if (!sPath || !*sPath || !(f = fopen(sPath, "rb")))
    {
        return NULL;
    }
    fseek(f, 0, SEEK_END);
    nLen = ftell(f);
    fseek(f, 0, SEEK_SET);
    p = nLen >= 0 ? malloc((size_t)nLen + 1) : NULL;
    if (p && fread(p, 1, (size_t)nLen, f) != (size_t)nLen)
    {
        free(p);
        p = NULL;
    }
    fclose(f);
    if (p)
    {
        p[nLen] = '\0';
        *pnLen = (size_t)nLen;
    }
    return p;
}

static int WriteSettings(const char *p, size_t nLen)
{
    const char *sPath = getenv("CAMERA_SDK_SETTINGS");
    char sTemp[4096];
    FILE *f;
    snprintf(sTemp, sizeof(sTemp), "%s.tmp", sPath);
    if (!(f = fopen(sTemp, "wb")))
    {
        return 0;
    }
    if (fwrite(p, 1, nLen, f) != nLen)
    {
        fclose(f);
        return 0;
    }
    fclose(f);
    return 0 == rename(sTemp, sPath);
}

/* Reads the camera; 0 when there is no settings file or its address is not a loopback one. */
static int LoadCamera(CAMERA *c)
{
    size_t nLen = 0;
    char *p = ReadSettings(&nLen);
    struct in_addr objAddr;
    if (!p)
    {
        return 0;
    }
    memset(c, 0, sizeof(*c));
    GetString(p, p + nLen, "address", c->szAddress, sizeof(c->szAddress));
    c->usPort = (unsigned short)GetInt(p, p + nLen, "port", 0);
    GetString(p, p + nLen, "uid", c->szUid, sizeof(c->szUid));
    GetString(p, p + nLen, "mac", c->szMac, sizeof(c->szMac));
    GetString(p, p + nLen, "name", c->szName, sizeof(c->szName));
    GetString(p, p + nLen, "user", c->szUser, sizeof(c->szUser));
    GetString(p, p + nLen, "password", c->szPassword, sizeof(c->szPassword));
    c->nDevType = GetInt(p, p + nLen, "devType", 0);
    c->nModel = GetInt(p, p + nLen, "model", 0);
    c->nPrivilege = GetInt(p, p + nLen, "privilege", 2);
    free(p);
    return 1 == inet_pton(AF_INET, c->szAddress, &objAddr) && 127 == (ntohl(objAddr.s_addr) >> 24);
}

/* ---------------------------------------------------------------- sessions */

static SESSION *GetSession(unsigned int nHandle)
{
    if (nHandle < 1 || nHandle > MAX_SESSIONS || !g_szSessions[nHandle - 1].bInUse)
    {
        return NULL;
    }
    return &g_szSessions[nHandle - 1];
}

static int IsLoggedIn(unsigned int nHandle)
{
    SESSION *s;
    int bRet;
    pthread_mutex_lock(&g_objLock);
    s = GetSession(nHandle);
    bRet = s && s->bLoggedIn;
    pthread_mutex_unlock(&g_objLock);
    return bRet;
}

static void CopyText(char *sDst, size_t nSize, const char *sSrc)
{
    snprintf(sDst, nSize, "%s", sSrc ? sSrc : "");
}

static int CreateSession(const ALVOVIA_URL *pUrl, const char *sUid, const char *sUser, const char *sPassword)
{
    int i, nHandle = -1;
    pthread_mutex_lock(&g_objLock);
    for (i = 0; i < MAX_SESSIONS; i++)
    {
        if (!g_szSessions[i].bInUse)
        {
            SESSION *s = &g_szSessions[i];
            memset(s, 0, sizeof(*s));
            s->bInUse = 1;
            if (pUrl)
            {
                memcpy(s->szUrl, pUrl->szUrl, sizeof(s->szUrl) - 1);
                s->usPort = pUrl->usPort;
            }
            CopyText(s->szUid, sizeof(s->szUid), sUid);
            CopyText(s->szUser, sizeof(s->szUser), sUser);
            CopyText(s->szPassword, sizeof(s->szPassword), sPassword);
            nHandle = i + 1;
            break;
        }
    }
    pthread_mutex_unlock(&g_objLock);
    return nHandle;
}

/* ---------------------------------------------------------------- commands and CGI */

/* Answers a get with its stored value or stores a set into the get it names (see the top).
   bIsCgi: the section is "cgi", a set's fields come from pBody as "a=1&b=x", answers are XML. */
static int AnswerSetting(int bIsCgi, const char *sKey, const char *pBody, size_t nBody, char *pResp, int *pnRespSize)
{
    const char *sSection = bIsCgi ? "cgi" : "commands";
    size_t nLen = 0;
    char *p;
    const char *e;
    MEMBER objSection, objEntry, objGet;
    BUF objReply = { 0 };
    int nRet = IVY_RESULT_SUCCESS;

    pthread_mutex_lock(&g_objLock);
    p = ReadSettings(&nLen);
    e = p ? p + nLen : NULL;
    if (!p || !FindMember(p, e, sSection, strlen(sSection), &objSection) ||
        !FindMember(objSection.pVal, objSection.pValEnd, sKey, strlen(sKey), &objEntry))
    {
        nRet = IVY_RESULT_NOT_SUPPORT;
    }
    else if (*objEntry.pVal == '"')
    {
        /* A set: merge its fields into the get it names and write the file back. */
        char sGetKey[256];
        BUF objNew = { 0 }, objMerged = { 0 }, objFile = { 0 };
        int bHasGet;
        CopyString(&objEntry, sGetKey, sizeof(sGetKey));
        if (bIsCgi)
        {
            /* "cmd=x&a=1&b=text" -> {"a":1,"b":"text"} */
            const char *q = pBody, *qe = pBody + nBody;
            BufStr(&objNew, "{");
            while (q < qe)
            {
                const char *pAmp = memchr(q, '&', (size_t)(qe - q));
                const char *pEnd = pAmp ? pAmp : qe;
                const char *pEq = memchr(q, '=', (size_t)(pEnd - q));
                if (pEq && !(pEq - q == 3 && 0 == memcmp(q, "cmd", 3)))
                {
                    const char *v = pEq + 1;
                    int bIsNumber = v < pEnd;
                    const char *t;
                    for (t = v; t < pEnd; t++)
                    {
                        bIsNumber = bIsNumber && ((*t >= '0' && *t <= '9') || (t == v && *t == '-' && t + 1 < pEnd));
                    }
                    BufStr(&objNew, objNew.n > 1 ? ",\"" : "\"");
                    BufAdd(&objNew, q, (size_t)(pEq - q));
                    BufStr(&objNew, bIsNumber ? "\":" : "\":\"");
                    for (t = v; t < pEnd; t++)
                    {
                        if (*t == '"' || *t == '\\')
                        {
                            BufStr(&objNew, "\\");
                        }
                        BufAdd(&objNew, t, 1);
                    }
                    if (!bIsNumber)
                    {
                        BufStr(&objNew, "\"");
                    }
                }
                q = pEnd + 1;
            }
            BufStr(&objNew, "}");
        }
        else
        {
            const char *q = SkipWs(pBody, pBody + nBody);
            BufAdd(&objNew, q, (size_t)(pBody + nBody - q));
        }

        bHasGet = FindMember(objSection.pVal, objSection.pValEnd, sGetKey, strlen(sGetKey), &objGet);
        if (!objNew.p || objNew.p[0] != '{')
        {
            nRet = IVY_RESULT_BAD_PARAMS;
        }
        else
        {
            MergeObjects(&objMerged, bHasGet ? objGet.pVal : NULL, bHasGet ? objGet.pValEnd : NULL,
                objNew.p, objNew.p + objNew.n);
            if (bHasGet)
            {
                BufAdd(&objFile, p, (size_t)(objGet.pVal - p));
                BufAdd(&objFile, objMerged.p, objMerged.n);
                BufAdd(&objFile, objGet.pValEnd, (size_t)(e - objGet.pValEnd));
            }
            else
            {
                /* The get is not there yet: it goes in as the section's first member. */
                const char *pOpen = SkipWs(objSection.pVal, objSection.pValEnd) + 1;
                BufAdd(&objFile, p, (size_t)(pOpen - p));
                BufStr(&objFile, "\"");
                BufStr(&objFile, sGetKey);
                BufStr(&objFile, "\":");
                BufAdd(&objFile, objMerged.p, objMerged.n);
                if (*SkipWs(pOpen, objSection.pValEnd) != '}')
                {
                    BufStr(&objFile, ",");
                }
                BufAdd(&objFile, pOpen, (size_t)(e - pOpen));
            }
            if (!objFile.p || !WriteSettings(objFile.p, objFile.n))
            {
                nRet = IVY_RESULT_FAILED;
            }
        }
        if (IVY_RESULT_SUCCESS == nRet)
        {
            BufStr(&objReply, bIsCgi ? "<CGI_Result><result>0</result></CGI_Result>" : "{\"ret\":0}");
        }
        free(objNew.p);
        free(objMerged.p);
        free(objFile.p);
    }
    else if (bIsCgi)
    {
        /* A CGI get: the fields as <CGI_Result> XML. */
        const char *q = objEntry.pVal;
        MEMBER m;
        BufStr(&objReply, "<CGI_Result>");
        if (!FindMember(objEntry.pVal, objEntry.pValEnd, "result", 6, &m))
        {
            BufStr(&objReply, "<result>0</result>");
        }
        while (NextMember(&q, objEntry.pValEnd, &m))
        {
            const char *t = m.pVal, *te = m.pValEnd;
            BufStr(&objReply, "<");
            BufAdd(&objReply, m.pKey, m.nKey);
            BufStr(&objReply, ">");
            if (*t == '"')
            {
                t++;
                te--;
            }
            for (; t < te; t++)
            {
                BufStr(&objReply, *t == '&' ? "&amp;" : *t == '<' ? "&lt;" : *t == '>' ? "&gt;" : (char[]){ *t, 0 });
            }
            BufStr(&objReply, "</");
            BufAdd(&objReply, m.pKey, m.nKey);
            BufStr(&objReply, ">");
        }
        BufStr(&objReply, "</CGI_Result>");
    }
    else
    {
        BufAdd(&objReply, objEntry.pVal, (size_t)(objEntry.pValEnd - objEntry.pVal));
    }
    free(p);
    pthread_mutex_unlock(&g_objLock);

    if (IVY_RESULT_SUCCESS == nRet && pResp && pnRespSize)
    {
        if (objReply.n + 1 > (size_t)*pnRespSize)
        {
            nRet = IVY_RESULT_TOO_LONG_STRING;
        }
        else
        {
            memcpy(pResp, objReply.p, objReply.n + 1);
            *pnRespSize = (int)objReply.n;
        }
    }
    if (IVY_RESULT_SUCCESS != nRet && pnRespSize)
    {
        *pnRespSize = 0;
    }
    free(objReply.p);
    return nRet;
}

/* ================================================================ AlvoViaSdkDll */

EXPORT void ALVOVIA_Init(void) {}
EXPORT void ALVOVIA_Version(char *szVer) { (void)szVer; }
EXPORT void ALVOVIA_SetLog(int iLevel, const char *szPath, int iMaxSize) { (void)iLevel; (void)szPath; (void)iMaxSize; }

/* Finds the one camera (the search is synchronous here). */
EXPORT void ALVOVIA_Discovery(ALVOVIA_DEV_NODE *pNodes, int *piCountOfNode)
{
    CAMERA c;
    int nCapacity = piCountOfNode ? *piCountOfNode : 0;
    if (piCountOfNode)
    {
        *piCountOfNode = 0;
    }
    if (!pNodes || nCapacity < 1 || !LoadCamera(&c))
    {
        return;
    }
    memset(pNodes, 0, sizeof(*pNodes));
    pNodes->uType = (unsigned int)c.nDevType;
    inet_pton(AF_INET, c.szAddress, &pNodes->uIP);
    inet_pton(AF_INET, "255.0.0.0", &pNodes->uMask);
    pNodes->usPort = c.usPort;
    CopyText(pNodes->szName, sizeof(pNodes->szName), c.szName);
    CopyText(pNodes->szMac, sizeof(pNodes->szMac), c.szMac);
    CopyText(pNodes->szUid, sizeof(pNodes->szUid), c.szUid);
    *piCountOfNode = 1;
}

EXPORT void ALVOVIA_RestartDiscovery(void) {}
EXPORT void ALVOVIA_StopDiscovery(void) {}
EXPORT int ALVOVIA_GetDiscoveryState(void) { return 2; /* stopped: each search runs at once */ }

EXPORT int ALVOVIA_Create(ALVOVIA_URL *pUrl, const char *szUid, const char *szUser, const char *szPassword, int nMode)
{
    (void)pUrl; (void)szUid; (void)szUser; (void)szPassword; (void)nMode;
    return IVY_RESULT_FAILED;
}

EXPORT int ALVOVIA_CreateEx(ALVOVIA_URL *pUrl, const char *szUid, const char *szUser, const char *szPassword, int nMode, int nDevType)
{
    (void)pUrl; (void)szUid; (void)szUser; (void)szPassword; (void)nMode; (void)nDevType;
    return IVY_RESULT_FAILED;
}

EXPORT int ALVOVIA_CreateEx_1(ALVOVIA_URL *pUrl, const char *szUid, const char *szMac, const char *szUser, const char *szPassword,
    int nMode, int nDevType, int nStreamType)
{
    (void)szMac; (void)nMode; (void)nDevType; (void)nStreamType;
    return CreateSession(pUrl, szUid, szUser, szPassword);
}

EXPORT int ALVOVIA_CreateEx_3(ALVOVIA_URL *pUrl, const char *szUid, const char *szMac, const char *szUser, const char *szPassword,
    int nMode, int nDoorbellMode, int nDevType, int nStreamType)
{
    (void)szMac; (void)nMode; (void)nDoorbellMode; (void)nDevType; (void)nStreamType;
    return CreateSession(pUrl, szUid, szUser, szPassword);
}

EXPORT int ALVOVIA_SetNorvenixDispatchServer(unsigned int nHandle, const char *szServer)
{
    int bRet;
    (void)szServer;
    pthread_mutex_lock(&g_objLock);
    bRet = NULL != GetSession(nHandle);
    pthread_mutex_unlock(&g_objLock);
    return bRet ? IVY_RESULT_SUCCESS : IVY_RESULT_HANDLE_ERR;
}

EXPORT void ALVOVIA_Destroy(unsigned int nHandle)
{
    SESSION *s;
    pthread_mutex_lock(&g_objLock);
    if ((s = GetSession(nHandle)))
    {
        memset(s, 0, sizeof(*s));
    }
    pthread_mutex_unlock(&g_objLock);
}

/* EN_HANDLE_STATE_VALID (1) while the handle is logged in. */
EXPORT int ALVOVIA_CheckHandle(unsigned int nHandle)
{
    return IsLoggedIn(nHandle) ? 1 : 0;
}

EXPORT int ALVOVIA_Login(unsigned int nHandle, int iTimeout)
{
    CAMERA c;
    SESSION *s;
    int nRet, bHasCamera = LoadCamera(&c);
    (void)iTimeout;
    pthread_mutex_lock(&g_objLock);
    s = GetSession(nHandle);
    if (!s)
    {
        nRet = IVY_RESULT_HANDLE_ERR;
    }
    else if (!bHasCamera ||
        !((s->szUid[0] && c.szUid[0] && 0 == strcasecmp(s->szUid, c.szUid)) ||
          (s->szUrl[0] && 0 == strcmp(s->szUrl, c.szAddress) && s->usPort == c.usPort)))
    {
        nRet = IVY_RESULT_TIMEOUT;
    }
    else if (strcmp(s->szUser, c.szUser) || strcmp(s->szPassword, c.szPassword))
    {
        nRet = IVY_RESULT_USER_ACCOUNT_ERR;
    }
    else
    {
        s->bLoggedIn = 1;
        nRet = IVY_RESULT_SUCCESS;
    }
    pthread_mutex_unlock(&g_objLock);
    return nRet;
}

EXPORT void ALVOVIA_Logout(unsigned int nHandle)
{
    SESSION *s;
    pthread_mutex_lock(&g_objLock);
    if ((s = GetSession(nHandle)))
    {
        s->bLoggedIn = 0;
    }
    pthread_mutex_unlock(&g_objLock);
}

EXPORT int ALVOVIA_Fireman(const char *i, int pt, const char *n, int timeout)
{
    (void)i; (void)pt; (void)n; (void)timeout;
    return IVY_RESULT_FAILED;
}

/* Opens and closes on a logged-in handle succeed; no frames follow. */
#define LOGGED_IN_RESULT(h) (IsLoggedIn(h) ? IVY_RESULT_SUCCESS : IVY_RESULT_HANDLE_ERR)

EXPORT int ALVOVIA_OpenVideo(unsigned int h, void *args, int t, int c) { (void)args; (void)t; (void)c; return LOGGED_IN_RESULT(h); }
EXPORT int ALVOVIA_CloseVideo(unsigned int h, int t, int c) { (void)t; (void)c; return LOGGED_IN_RESULT(h); }
EXPORT int ALVOVIA_CleanLiveBuffer(unsigned int h, int c) { (void)c; return LOGGED_IN_RESULT(h); }
EXPORT int ALVOVIA_ManualAllocLiveMemory(unsigned int h, int c) { (void)c; return LOGGED_IN_RESULT(h); }
EXPORT int ALVOVIA_ManualFreeLiveMemory(unsigned int h, int c) { (void)c; return LOGGED_IN_RESULT(h); }
EXPORT int ALVOVIA_OpenAudio(unsigned int h, int s, int t, int c) { (void)s; (void)t; (void)c; return LOGGED_IN_RESULT(h); }
EXPORT int ALVOVIA_CloseAudio(unsigned int h, int t, int c) { (void)t; (void)c; return LOGGED_IN_RESULT(h); }
EXPORT int ALVOVIA_OpenTalk(unsigned int h, int t, int c) { (void)t; (void)c; return LOGGED_IN_RESULT(h); }
EXPORT int ALVOVIA_CloseTalk(unsigned int h, int t, int c) { (void)t; (void)c; return LOGGED_IN_RESULT(h); }
EXPORT int ALVOVIA_SendTalkData(unsigned int h, const void *d, int n, int c) { (void)d; (void)n; (void)c; return LOGGED_IN_RESULT(h); }
EXPORT int ALVOVIA_OpenPlayback(unsigned int h, void *args, int t, int c) { (void)args; (void)t; (void)c; return LOGGED_IN_RESULT(h); }
EXPORT int ALVOVIA_OpenPlaybackEx(unsigned int h, void *args, char *out, int t, int c) { (void)args; (void)out; (void)t; (void)c; return LOGGED_IN_RESULT(h); }
EXPORT int ALVOVIA_ClosePlayback(unsigned int h, void *args, int t, int c) { (void)args; (void)t; (void)c; return LOGGED_IN_RESULT(h); }
EXPORT int ALVOVIA_PlaybackCmd(unsigned int h, int cmd, const void *d, int t, int c) { (void)cmd; (void)d; (void)t; (void)c; return LOGGED_IN_RESULT(h); }
EXPORT int ALVOVIA_PlaybackFastForward(unsigned int h, int s, int t) { (void)s; (void)t; return LOGGED_IN_RESULT(h); }

/* The camera keeps no recordings and sends no frames, events or pictures. */
#define NO_DATA(p, n) do { if (p) *(p) = NULL; if (n) *(n) = 0; } while (0)

EXPORT int ALVOVIA_GetPlaybackRecordList(unsigned int h, void *args, void *list, int t, int c) { (void)h; (void)args; (void)list; (void)t; (void)c; return IVY_RESULT_FAILED; }
EXPORT int ALVOVIA_DownLoadRecord(unsigned int h, void *r, const char *p, int t) { (void)h; (void)r; (void)p; (void)t; return IVY_RESULT_FAILED; }
EXPORT int ALVOVIA_DownLoadCancel(unsigned int h) { (void)h; return IVY_RESULT_FAILED; }
EXPORT int ALVOVIA_DownLoadJalvirexNVRRecord(unsigned int h, void *r, const char *p, int n) { (void)h; (void)r; (void)p; (void)n; return IVY_RESULT_FAILED; }
EXPORT int ALVOVIA_DownloadJalvirexNVRCancel(unsigned int h) { (void)h; return IVY_RESULT_FAILED; }
EXPORT int ALVOVIA_DownLoadJalvirexIPCRecord(unsigned int h, const void *r, const char *p, int t) { (void)h; (void)r; (void)p; (void)t; return IVY_RESULT_FAILED; }
EXPORT int ALVOVIA_DownLoadJalvirexIPCRecordCancel(unsigned int h, int t) { (void)h; (void)t; return IVY_RESULT_FAILED; }
EXPORT int ALVOVIA_SetStreamCallback(unsigned int h, void *cb, int type, int fmt, void *u) { (void)h; (void)cb; (void)type; (void)fmt; (void)u; return IVY_RESULT_FAILED; }
EXPORT int ALVOVIA_SetPlaybackStreamCallback(unsigned int h, void *cb, int type, int fmt, void *u) { (void)h; (void)cb; (void)type; (void)fmt; (void)u; return IVY_RESULT_FAILED; }
EXPORT int ALVOVIA_SetEventCallback(unsigned int h, void *cb, void *u) { (void)h; (void)cb; (void)u; return IVY_RESULT_FAILED; }

EXPORT int ALVOVIA_GetStreamData(unsigned int h, int s, char **d, int *n, int *sp, int fmt, int c)
{
    (void)h; (void)s; (void)sp; (void)fmt; (void)c;
    NO_DATA(d, n);
    return IVY_RESULT_FAILED;
}

EXPORT int ALVOVIA_GetRawStreamData(unsigned int h, int s, char **d, int *n, int *sp, int c)
{
    (void)h; (void)s; (void)sp; (void)c;
    NO_DATA(d, n);
    return IVY_RESULT_FAILED;
}

EXPORT int ALVOVIA_GetPlaybackStreamData(unsigned int h, int s, char **d, int *n, int *sp, int fmt, int c)
{
    (void)h; (void)s; (void)sp; (void)fmt; (void)c;
    NO_DATA(d, n);
    return IVY_RESULT_FAILED;
}

EXPORT int ALVOVIA_GetPlaybackRawStreamData(unsigned int h, int s, char **d, int *n, int *sp, int c)
{
    (void)h; (void)s; (void)sp; (void)c;
    NO_DATA(d, n);
    return IVY_RESULT_FAILED;
}

EXPORT int ALVOVIA_SnapshotH264RawVideoData(unsigned int h, const void *in, int nIn, void *out, int *nOut, int bH265)
{
    (void)h; (void)in; (void)nIn; (void)out; (void)bH265;
    if (nOut)
    {
        *nOut = 0;
    }
    return IVY_RESULT_FAILED;
}

EXPORT int ALVOVIA_KeyFrame2Picture(unsigned int h, const void *in, int nIn, char **d, int *n, int c)
{
    (void)h; (void)in; (void)nIn; (void)c;
    NO_DATA(d, n);
    return IVY_RESULT_FAILED;
}

EXPORT int ALVOVIA_NetSnapPicture(unsigned int h, const char *f, int t) { (void)h; (void)f; (void)t; return IVY_RESULT_FAILED; }
EXPORT int ALVOVIA_StartRecord(unsigned int h, int type, const char *f, int m, int c) { (void)h; (void)type; (void)f; (void)m; (void)c; return IVY_RESULT_FAILED; }
EXPORT int ALVOVIA_StopRecord(unsigned int h, int c) { (void)h; (void)c; return IVY_RESULT_FAILED; }
EXPORT int ALVOVIA_GetEvent(unsigned int h, ALVOVIA_EVENT *p) { (void)h; (void)p; return IVY_RESULT_FAILED; }
EXPORT int ALVOVIA_GetEvent2(unsigned int h, ALVOVIA_EVENT2 *p) { (void)h; (void)p; return IVY_RESULT_FAILED; }

EXPORT int ALVOVIA_Upgrade(unsigned int h, const char *f, int type, int c, int *pState, int t)
{
    (void)h; (void)f; (void)type; (void)c; (void)t;
    if (pState)
    {
        *pState = 4; /* ALVOVIA_UPGRADE_STATE_FAILED */
    }
    return IVY_RESULT_FAILED;
}

EXPORT int ALVOVIA_UpgradeEx(unsigned int h, const char *f, int type, int c, int *pState, int t, int nSleepMs)
{
    (void)nSleepMs;
    return ALVOVIA_Upgrade(h, f, type, c, pState, t);
}

/* szCGI: "cmd=<name>&field=value..." */
EXPORT int ALVOVIA_DoCGI(unsigned int nHandle, const char *szCGI, char *szXmlResp, int *piSizeOfResp, int iTimeout)
{
    char sName[256] = "";
    const char *p;
    size_t n;
    (void)iTimeout;
    if (!IsLoggedIn(nHandle))
    {
        return IVY_RESULT_HANDLE_ERR;
    }
    if (!szCGI || !(p = strstr(szCGI, "cmd=")))
    {
        return IVY_RESULT_BAD_PARAMS;
    }
    p += 4;
    n = strcspn(p, "&");
    snprintf(sName, sizeof(sName), "%.*s", (int)n, p);
    return AnswerSetting(1, sName, szCGI, strlen(szCGI), szXmlResp, piSizeOfResp);
}

EXPORT int ALVOVIA_SendCommand(unsigned int nHandle, unsigned int nCmd, const char *pCmdData, int iSizeOfCmdData,
    char *pResponse, int *piSizeOfResponse, int iTimeout)
{
    char sKey[16];
    (void)iTimeout;
    if (!IsLoggedIn(nHandle))
    {
        return IVY_RESULT_HANDLE_ERR;
    }
    snprintf(sKey, sizeof(sKey), "%u", nCmd);
    return AnswerSetting(0, sKey, pCmdData ? pCmdData : "", pCmdData && iSizeOfCmdData > 0 ? (size_t)iSizeOfCmdData : 0,
        pResponse, piSizeOfResponse);
}

EXPORT int ALVOVIA_GetPermissionLevel(unsigned int nHandle, int *piPrivilege)
{
    CAMERA c;
    if (!IsLoggedIn(nHandle) || !LoadCamera(&c))
    {
        return IVY_RESULT_HANDLE_ERR;
    }
    if (piPrivilege)
    {
        *piPrivilege = c.nPrivilege;
    }
    return IVY_RESULT_SUCCESS;
}

EXPORT int ALVOVIA_GetModel(unsigned int nHandle, int *piModel, int iTimeout)
{
    CAMERA c;
    (void)iTimeout;
    if (!IsLoggedIn(nHandle) || !LoadCamera(&c))
    {
        return IVY_RESULT_HANDLE_ERR;
    }
    if (piModel)
    {
        *piModel = c.nModel;
    }
    return IVY_RESULT_SUCCESS;
}

/* ================================================================ IVYCommonDll: hidden strings */

/* The run key: A (32 characters), B (32) and C (16) one after the other, letters and digits made at
   random once per run. It is handed down through the environment as "<pid>:<key>", pid being the
   process that made it: only that process's own children take it, never a value set in a shell. */
#define RUN_KEY_ENV "CAMERA_SDK_RUN_KEY"
#define RUN_KEY_LEN 80

static char g_sRunKey[RUN_KEY_LEN + 1];

/* The run key: the parent's, else a new one, put into the environment for the children. */
static const char *GetRunKey(void)
{
    static const char sChars[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
    pthread_mutex_lock(&g_objLock);
    if (!g_sRunKey[0])
    {
        const char *sInherited = getenv(RUN_KEY_ENV);
        char *sKey = NULL;
        if (sInherited && strtol(sInherited, &sKey, 10) == (long)getppid() && sKey != sInherited && *sKey == ':' &&
            strlen(sKey + 1) == RUN_KEY_LEN && strspn(sKey + 1, sChars) == RUN_KEY_LEN)
        {
            memcpy(g_sRunKey, sKey + 1, RUN_KEY_LEN);
        }
        else
        {
            FILE *f = fopen("/dev/urandom", "rb");
            char sValue[RUN_KEY_LEN + 32];
            size_t n = 0;
            unsigned char c;
            /* 248 = 4 * 62: larger bytes are dropped so that every character is as likely. */
            while (f && n < RUN_KEY_LEN && 1 == fread(&c, 1, 1, f))
            {
                if (c < 248)
                {
                    g_sRunKey[n++] = sChars[c % 62];
                }
            }
            if (f)
            {
                fclose(f);
            }
            snprintf(sValue, sizeof(sValue), "%ld:%s", (long)getpid(), g_sRunKey);
            if (n < RUN_KEY_LEN || setenv(RUN_KEY_ENV, sValue, 1))
            {
                memset(g_sRunKey, 0, sizeof(g_sRunKey));
            }
        }
    }
    pthread_mutex_unlock(&g_objLock);
    return g_sRunKey[0] ? g_sRunKey : NULL;
}

/* Writes part of the run key as hex text, as StringHelper.GetFVString reads it. */
static int GetRunKeyPart(size_t nOffset, size_t nLen, unsigned char *p, int n)
{
    const char *sKey = GetRunKey();
    size_t i;
    if (!sKey || !p || n < 0 || (size_t)n < nLen * 2 + 1)
    {
        return 0;
    }
    for (i = 0; i < nLen; i++)
    {
        snprintf((char *)p + i * 2, 3, "%02X", (unsigned char)sKey[nOffset + i]);
    }
    return 1;
}

EXPORT int GetFVStringA(unsigned char *p, int n) { return GetRunKeyPart(0, 32, p, n); }
EXPORT int GetFVStringB(unsigned char *p, int n) { return GetRunKeyPart(32, 32, p, n); }
EXPORT int GetFVStringC(unsigned char *p, int n) { return GetRunKeyPart(64, 16, p, n); }

/* Every other hidden string: nothing handed back. */
EXPORT int CheckFVStatus(unsigned char *p, int n) { (void)p; (void)n; return 0; }
#define NO_FV_STRING(X) EXPORT int GetFVString##X(unsigned char *p, int n) { (void)p; (void)n; return 0; }
NO_FV_STRING(D) NO_FV_STRING(E)
NO_FV_STRING(F) NO_FV_STRING(G) NO_FV_STRING(H) NO_FV_STRING(I) NO_FV_STRING(J)
NO_FV_STRING(K) NO_FV_STRING(L) NO_FV_STRING(M) NO_FV_STRING(N) NO_FV_STRING(O)
NO_FV_STRING(P) NO_FV_STRING(Q) NO_FV_STRING(R) NO_FV_STRING(S) NO_FV_STRING(T)

/* ================================================================ IvyCryptoRtl, libJalvirexDesRtl: not here (nothing written) */

EXPORT int GeneratePassword(const char *szUid, char *szComputedPwd) { (void)szUid; (void)szComputedPwd; return IVY_RESULT_FAILED; }
EXPORT int JalvirexCrypt_DesEn(const unsigned char *p, unsigned char *out, unsigned short n) { (void)p; (void)out; (void)n; return 0; }
EXPORT int JalvirexCrypt_DesDe(const unsigned char *p, unsigned char *out, unsigned short n) { (void)p; (void)out; (void)n; return 0; }

/* ================================================================ MsgPushRtl: no push server here (state stays STATE_STOP) */

EXPORT int MSGPUSH_SetLog(const char *sPath, int nLevel) { (void)sPath; (void)nLevel; return 0; }
EXPORT int MSGPUSH_Init(void *pFun) { (void)pFun; return 0; }
EXPORT int MSGPUSH_GetCurrentState(void) { return 0; }
EXPORT int MSGPUSH_Start(const char *sIp, int nPort, const char *sUid, const char *sOpenId) { (void)sIp; (void)nPort; (void)sUid; (void)sOpenId; return IVY_RESULT_FAILED; }
EXPORT int MSGPUSH_Stop(void) { return 0; }
