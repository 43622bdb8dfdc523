/* Stand-in for mapi32 (Windows MAPI subsystem): buffer allocation, MAPIInitialize and a profile logon
   whose session hands back the default message store that the managed side registered per profile. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef uint32_t ULONG;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct IUnknown { const struct IUnknownVtbl *lpVtbl; } IUnknown;
struct IUnknownVtbl {
    HRESULT (*QueryInterface)(IUnknown *, const GUID *, void **);
    ULONG (*AddRef)(IUnknown *);
    ULONG (*Release)(IUnknown *);
};
typedef struct { ULONG cb; uint8_t *lpb; } SBinary;
typedef struct { ULONG ulPropTag, dwAlignPad; union { int32_t l; uint16_t b; SBinary bin; int64_t li; } Value; } SPropValue;
typedef struct { ULONG cValues; ULONG aulPropTag[1]; } SPropTagArray;
typedef struct { ULONG ulAdrEntryPad, cValues; SPropValue *lpProps; } SRow;
typedef struct { ULONG cRows; SRow aRow[1]; } SRowSet;

#define S_OK 0
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define MAPI_E_NO_SUPPORT ((HRESULT)0x80040102)
#define MAPI_E_BAD_CHARWIDTH ((HRESULT)0x80040103)
#define MAPI_E_NOT_FOUND ((HRESULT)0x8004010F)
#define MAPI_E_LOGON_FAILED ((HRESULT)0x80040111)
#define MAPI_E_INVALID_ENTRYID ((HRESULT)0x80040107)
#define MAPI_E_NOT_INITIALIZED ((HRESULT)0x80040605)
#define MAPI_E_NOT_ENOUGH_MEMORY ((HRESULT)0x8007000E)
#define MAPI_E_INVALID_PARAMETER ((HRESULT)0x80070057)
#define MAPI_UNICODE 0x80000000u
#define PT_ERROR 0x000A
#define PT_BOOLEAN 0x000B
#define PT_BINARY 0x0102
#define PR_ENTRYID 0x0FFF0102u
#define PR_DEFAULT_STORE 0x3400000Bu
#define PROP_ID(t) ((t) >> 16)

/* ---- buffers: a MAPIAllocateBuffer block heads a chain of MAPIAllocateMore blocks; one free releases all */
typedef struct Block { struct Block *next; uint64_t pad; } Block;

HRESULT MAPIAllocateBuffer(ULONG cb, void **out)
{
    Block *b = calloc(1, sizeof(Block) + (cb ? cb : 1));
    if (!out) return MAPI_E_INVALID_PARAMETER;
    *out = b ? b + 1 : NULL;
    return b ? S_OK : MAPI_E_NOT_ENOUGH_MEMORY;
}

HRESULT MAPIAllocateMore(ULONG cb, void *parent, void **out)
{
    Block *head, *b;
    if (!parent || !out) return MAPI_E_INVALID_PARAMETER;
    head = (Block *)parent - 1;
    b = calloc(1, sizeof(Block) + (cb ? cb : 1));
    *out = b ? b + 1 : NULL;
    if (!b) return MAPI_E_NOT_ENOUGH_MEMORY;
    b->next = head->next;
    head->next = b;
    return S_OK;
}

ULONG MAPIFreeBuffer(void *p)
{
    Block *b = p ? (Block *)p - 1 : NULL;
    while (b) { Block *n = b->next; free(b); b = n; }
    return 0;
}

/* ---- profiles registered by the managed side: name -> default store */
typedef struct { uint16_t *name; IUnknown *store; } Profile;
static Profile profiles[32];
static int initialized;

static size_t u16len(const uint16_t *s) { size_t n = 0; while (s[n]) n++; return n; }

static int find_profile(const uint16_t *name)
{
    size_t n = u16len(name);
    for (int i = 0; i < 32; i++)
        if (profiles[i].name && u16len(profiles[i].name) == n && !memcmp(profiles[i].name, name, n * 2)) return i;
    return -1;
}

/* Registers (or with store == NULL removes) the default message store of a profile; the store is AddRef'd. */
int StandInRegisterProfileStore(const uint16_t *profile, IUnknown *store)
{
    int i = find_profile(profile);
    if (i < 0) {
        for (i = 0; i < 32 && profiles[i].name; i++) ;
        if (i == 32) return MAPI_E_NOT_ENOUGH_MEMORY;
        size_t n = u16len(profile);
        profiles[i].name = malloc((n + 1) * 2);
        memcpy(profiles[i].name, profile, (n + 1) * 2);
    } else if (profiles[i].store)
        profiles[i].store->lpVtbl->Release(profiles[i].store);
    profiles[i].store = store;
    if (store) store->lpVtbl->AddRef(store);
    else { free(profiles[i].name); profiles[i].name = NULL; }
    return S_OK;
}

HRESULT MAPIInitialize(void *lpMapiInit) { (void)lpMapiInit; initialized++; return S_OK; }
void MAPIUninitialize(void) { if (initialized) initialized--; }

/* ---- objects: session and its message-store table */
static HRESULT no_support() { return MAPI_E_NO_SUPPORT; }

typedef struct Table { const void **lpVtbl; ULONG refs; int profile, pos; ULONG ncols; ULONG cols[8]; } Table;
typedef struct Session { const void **lpVtbl; ULONG refs; int profile; } Session;

static const GUID IID_IUnknown = {0, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID IID_IMAPISession = {0x00020300, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID IID_IMAPITable = {0x00020301, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};

static HRESULT query(void *This, const GUID *want, const GUID *riid, void **ppv)
{
    if (!memcmp(riid, &IID_IUnknown, sizeof(GUID)) || !memcmp(riid, want, sizeof(GUID))) {
        ((IUnknown *)This)->lpVtbl->AddRef(This);
        *ppv = This;
        return S_OK;
    }
    *ppv = NULL;
    return E_NOINTERFACE;
}

static HRESULT tbl_QueryInterface(Table *t, const GUID *riid, void **ppv) { return query(t, &IID_IMAPITable, riid, ppv); }
static ULONG tbl_AddRef(Table *t) { return ++t->refs; }
static ULONG tbl_Release(Table *t) { ULONG r = --t->refs; if (!r) free(t); return r; }

static HRESULT tbl_SetColumns(Table *t, SPropTagArray *cols, ULONG flags)
{
    (void)flags;
    if (!cols || cols->cValues > 8) return MAPI_E_INVALID_PARAMETER;
    t->ncols = cols->cValues;
    memcpy(t->cols, cols->aulPropTag, cols->cValues * sizeof(ULONG));
    return S_OK;
}

/* One row: the profile's default store, with the columns set (PR_ENTRYID, PR_DEFAULT_STORE; others PT_ERROR). */
static HRESULT tbl_QueryRows(Table *t, int32_t count, ULONG flags, SRowSet **out)
{
    SRowSet *rs;
    int n = (count > 0 && t->pos == 0) ? 1 : 0;
    (void)flags;
    if (MAPIAllocateBuffer(sizeof(SRowSet), (void **)&rs)) return MAPI_E_NOT_ENOUGH_MEMORY;
    rs->cRows = n;
    if (n) {
        SPropValue *v;
        MAPIAllocateBuffer(t->ncols * sizeof(SPropValue), (void **)&v);
        for (ULONG i = 0; i < t->ncols; i++) {
            v[i].ulPropTag = t->cols[i];
            if (t->cols[i] == PR_ENTRYID) {
                v[i].Value.bin.cb = 8; /* 4 flag bytes, then the profile slot */
                MAPIAllocateMore(8, v, (void **)&v[i].Value.bin.lpb);
                memcpy(v[i].Value.bin.lpb + 4, &t->profile, 4);
            } else if (t->cols[i] == PR_DEFAULT_STORE)
                v[i].Value.b = 1;
            else {
                v[i].ulPropTag = (t->cols[i] & 0xFFFF0000u) | PT_ERROR;
                v[i].Value.l = MAPI_E_NOT_FOUND;
            }
        }
        rs->aRow[0].cValues = t->ncols;
        rs->aRow[0].lpProps = v;
        t->pos = 1;
    }
    *out = rs;
    return S_OK;
}

static const void *table_vtbl[26] = {
    tbl_QueryInterface, tbl_AddRef, tbl_Release, no_support, no_support, no_support, no_support,
    tbl_SetColumns, no_support, no_support, no_support, no_support, no_support, no_support, no_support,
    no_support, no_support, no_support, no_support, tbl_QueryRows, no_support, no_support, no_support,
    no_support, no_support, no_support};

static HRESULT ses_QueryInterface(Session *s, const GUID *riid, void **ppv) { return query(s, &IID_IMAPISession, riid, ppv); }
static ULONG ses_AddRef(Session *s) { return ++s->refs; }
static ULONG ses_Release(Session *s) { ULONG r = --s->refs; if (!r) free(s); return r; }

static HRESULT ses_GetMsgStoresTable(Session *s, ULONG flags, Table **out)
{
    Table *t = calloc(1, sizeof(Table));
    (void)flags;
    if (!t) return MAPI_E_NOT_ENOUGH_MEMORY;
    t->lpVtbl = table_vtbl;
    t->refs = 1;
    t->profile = s->profile;
    t->ncols = 2;
    t->cols[0] = PR_ENTRYID;
    t->cols[1] = PR_DEFAULT_STORE;
    *out = t;
    return S_OK;
}

static HRESULT ses_OpenMsgStore(Session *s, uintptr_t ui, ULONG cb, const uint8_t *eid, const GUID *iid, ULONG flags, IUnknown **out)
{
    int slot;
    IUnknown *store;
    (void)ui; (void)flags;
    *out = NULL;
    if (cb != 8 || !eid) return MAPI_E_INVALID_ENTRYID;
    memcpy(&slot, eid + 4, 4);
    if (slot != s->profile || !(store = profiles[slot].store)) return MAPI_E_NOT_FOUND;
    if (iid) return store->lpVtbl->QueryInterface(store, iid, (void **)out);
    store->lpVtbl->AddRef(store);
    *out = store;
    return S_OK;
}

static HRESULT ses_Logoff(Session *s, uintptr_t ui, ULONG flags, ULONG reserved) { (void)s; (void)ui; (void)flags; (void)reserved; return S_OK; }

static const void *session_vtbl[22] = {
    ses_QueryInterface, ses_AddRef, ses_Release, no_support, ses_GetMsgStoresTable, ses_OpenMsgStore,
    no_support, no_support, no_support, no_support, no_support, no_support, no_support, no_support,
    no_support, no_support, no_support, ses_Logoff, no_support, no_support, no_support, no_support};

/* Logs on to a registered profile (names are UTF-16, so MAPI_UNICODE must be set). */
HRESULT MAPILogonEx(uintptr_t ulUIParam, const void *profile, const void *password, ULONG flags, Session **out)
{
    int i;
    Session *s;
    (void)ulUIParam; (void)password;
    if (!out) return MAPI_E_INVALID_PARAMETER;
    *out = NULL;
    if (!initialized) return MAPI_E_NOT_INITIALIZED;
    if (!(flags & MAPI_UNICODE)) return MAPI_E_BAD_CHARWIDTH;
    if (!profile || (i = find_profile(profile)) < 0 || !profiles[i].store) return MAPI_E_LOGON_FAILED;
    if (!(s = calloc(1, sizeof(Session)))) return MAPI_E_NOT_ENOUGH_MEMORY;
    s->lpVtbl = session_vtbl;
    s->refs = 1;
    s->profile = i;
    *out = s;
    return S_OK;
}
