/* VmoLib's MAPI functions: named and numeric-id properties of messages and stores, attachments,
   the IMAP UID, and the SSO property read through a profile logon (mapi32 is loaded at run time). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>
#include "mapi.h"

static const GUID IID_IMAPIProp = {0x00020303, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID IID_IMessage = {0x00020307, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID IID_IAttach = {0x00020308, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID PS_INTERNET_HEADERS = {0x00020386, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID PS_PUBLIC_STRINGS = {0x00020329, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID PSETID_Common = {0x00062008, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};

/* ---- mapi32, found already loaded, beside this library, or on the library path */
static struct {
    void *lib;
    HRESULT (*Initialize)(void *);
    void (*Uninitialize)(void);
    HRESULT (*LogonEx)(uintptr_t, const void *, const void *, ULONG, IMAPISession **);
    ULONG (*FreeBuffer)(void *);
} mapi;

static int load_mapi32(void)
{
    Dl_info self;
    if (mapi.FreeBuffer) return 1;
    if (!(mapi.lib = dlopen("libmapi32.so", RTLD_NOW | RTLD_NOLOAD)) && dladdr((void *)load_mapi32, &self) && self.dli_fname) {
        char path[4096];
        const char *slash = strrchr(self.dli_fname, '/');
        snprintf(path, sizeof path, "%.*slibmapi32.so", slash ? (int)(slash - self.dli_fname + 1) : 0, self.dli_fname);
        mapi.lib = dlopen(path, RTLD_NOW);
    }
    if (!mapi.lib && !(mapi.lib = dlopen("libmapi32.so", RTLD_NOW))) return 0;
    mapi.Initialize = (HRESULT (*)(void *))dlsym(mapi.lib, "MAPIInitialize");
    mapi.Uninitialize = (void (*)(void))dlsym(mapi.lib, "MAPIUninitialize");
    mapi.LogonEx = (HRESULT (*)(uintptr_t, const void *, const void *, ULONG, IMAPISession **))dlsym(mapi.lib, "MAPILogonEx");
    mapi.FreeBuffer = (ULONG (*)(void *))dlsym(mapi.lib, "MAPIFreeBuffer");
    return mapi.FreeBuffer != NULL;
}

/* ---- helpers */
static size_t u16len(const WCHAR *s) { size_t n = 0; while (s[n]) n++; return n; }

/* Copies s (NULL = "") into buf of bufSize chars; *fullSize = chars needed with the terminator.
   Returns 0 when it fits, else writes what fits (truncated, terminated) and returns 1. */
static int copy_out(const WCHAR *s, WCHAR *buf, int bufSize, int *fullSize)
{
    size_t n = s ? u16len(s) : 0, fit = n;
    *fullSize = (int)n + 1;
    if (!buf || bufSize <= 0) return 1;
    if (fit >= (size_t)bufSize) fit = bufSize - 1;
    if (fit) memcpy(buf, s, fit * sizeof(WCHAR));
    buf[fit] = 0;
    return fit != n;
}

static HRESULT query(IUnknown *unk, const GUID *iid, void **out)
{
    *out = NULL;
    if (!unk) return MAPI_E_INVALID_PARAMETER;
    if (!load_mapi32()) return MAPI_E_NOT_INITIALIZED;
    return unk->lpVtbl->QueryInterface(unk, iid, out);
}

/* The tag of a named property (string name, or numeric id when name is NULL), with the given type. */
static HRESULT named_tag(IMAPIProp *p, const GUID *set, const WCHAR *name, int32_t id, ULONG flags, ULONG type, ULONG *tag)
{
    MAPINAMEID nid, *pnid = &nid;
    SPropTagArray *tags = NULL;
    HRESULT hr;
    nid.lpguid = (GUID *)set;
    nid.ulKind = name ? MNID_STRING : MNID_ID;
    if (name) nid.Kind.lpwstrName = (WCHAR *)name;
    else nid.Kind.lID = id;
    hr = p->lpVtbl->GetIDsFromNames(p, 1, &pnid, flags, &tags);
    if (!FAILED(hr)) {
        if (tags && tags->cValues == 1 && PROP_TYPE(tags->aulPropTag[0]) != PT_ERROR) {
            *tag = CHANGE_PROP_TYPE(tags->aulPropTag[0], type);
            hr = S_OK;
        } else
            hr = MAPI_E_NOT_FOUND;
    }
    if (tags) mapi.FreeBuffer(tags);
    return hr;
}

/* Reads one property; *pv (freed with MAPIFreeBuffer) is set only on S_OK. */
static HRESULT get_prop(IMAPIProp *p, ULONG tag, SPropValue **pv)
{
    SPropTagArray tags = {1, {tag}};
    ULONG count = 0;
    HRESULT hr;
    *pv = NULL;
    hr = p->lpVtbl->GetProps(p, &tags, PROP_TYPE(tag) == PT_UNICODE ? MAPI_UNICODE : 0, &count, pv);
    if (FAILED(hr)) { *pv = NULL; return hr; }
    if (*pv && count == 1 && (*pv)->ulPropTag == tag) return S_OK;
    hr = (*pv && count == 1 && PROP_TYPE((*pv)->ulPropTag) == PT_ERROR) ? (*pv)->Value.err : MAPI_E_NOT_FOUND;
    if (*pv) mapi.FreeBuffer(*pv);
    *pv = NULL;
    return hr;
}

static HRESULT set_prop(IMAPIProp *p, SPropValue *v)
{
    SPropProblemArray *problems = NULL;
    HRESULT hr = p->lpVtbl->SetProps(p, 1, v, &problems);
    if (!FAILED(hr) && problems && problems->cProblem) hr = problems->aProblem[0].scode;
    if (problems) mapi.FreeBuffer(problems);
    return FAILED(hr) ? hr : p->lpVtbl->SaveChanges(p, KEEP_OPEN_READWRITE);
}

/* Reads a string named property into buf (ValueSize = chars needed with the terminator). */
static HRESULT get_named_string(IUnknown *unk, const GUID *iid, const GUID *set, const WCHAR *name, WCHAR *buf, int bufSize, int *valueSize)
{
    IMAPIProp *p;
    SPropValue *v = NULL;
    ULONG tag;
    HRESULT hr;
    *valueSize = 0;
    if (buf && bufSize > 0) buf[0] = 0;
    if (!name) return MAPI_E_INVALID_PARAMETER;
    if (FAILED(hr = query(unk, iid, (void **)&p))) return hr;
    if (!FAILED(hr = named_tag(p, set, name, 0, 0, PT_UNICODE, &tag)) && !FAILED(hr = get_prop(p, tag, &v))) {
        int full;
        if (copy_out(v->Value.lpszW, buf, bufSize, &full)) {
            hr = MAPI_E_BUFFER_TOO_SMALL;
            if (buf && bufSize > 0) buf[0] = 0;
        }
        *valueSize = full;
        mapi.FreeBuffer(v);
    }
    p->lpVtbl->Release(p);
    return hr;
}

/* ---- exports: named string properties in PS_INTERNET_HEADERS */
int GetMAPINamedProperty(IUnknown *pIMessage, const WCHAR *name, WCHAR *buf, int bufSize, int *valueSize)
{
    return get_named_string(pIMessage, &IID_IMessage, &PS_INTERNET_HEADERS, name, buf, bufSize, valueSize);
}

int SetMAPINamedProperty(IUnknown *pIMessage, const WCHAR *name, const WCHAR *value)
{
    IMAPIProp *p;
    SPropValue v;
    HRESULT hr;
    if (!name || !value) return MAPI_E_INVALID_PARAMETER;
    if (FAILED(hr = query(pIMessage, &IID_IMessage, (void **)&p))) return hr;
    memset(&v, 0, sizeof v);
    if (!FAILED(hr = named_tag(p, &PS_INTERNET_HEADERS, name, 0, MAPI_CREATE, PT_UNICODE, &v.ulPropTag))) {
        v.Value.lpszW = (WCHAR *)value;
        hr = set_prop(p, &v);
    }
    p->lpVtbl->Release(p);
    return hr;
}

int RemoveMAPINamedProperty(IUnknown *pIMessage, const WCHAR *name)
{
    IMAPIProp *p;
    SPropTagArray tags = {1, {0}};
    SPropProblemArray *problems = NULL;
    HRESULT hr;
    if (!name) return MAPI_E_INVALID_PARAMETER;
    if (FAILED(hr = query(pIMessage, &IID_IMessage, (void **)&p))) return hr;
    hr = named_tag(p, &PS_INTERNET_HEADERS, name, 0, 0, PT_UNSPECIFIED, &tags.aulPropTag[0]);
    if (hr == MAPI_E_NOT_FOUND) hr = S_OK; /* no such name: nothing to remove */
    else if (!FAILED(hr) && !FAILED(hr = p->lpVtbl->DeleteProps(p, &tags, &problems)))
        hr = p->lpVtbl->SaveChanges(p, KEEP_OPEN_READWRITE);
    if (problems) mapi.FreeBuffer(problems);
    p->lpVtbl->Release(p);
    return hr;
}

/* ---- numeric-id PT_LONG properties in PSETID_Common */
int GetMAPIIDPropertyLong(IUnknown *pIMessage, int id, int *value)
{
    IMAPIProp *p;
    SPropValue *v;
    ULONG tag;
    HRESULT hr;
    *value = 0;
    if (FAILED(hr = query(pIMessage, &IID_IMessage, (void **)&p))) return hr;
    if (!FAILED(hr = named_tag(p, &PSETID_Common, NULL, id, 0, PT_LONG, &tag)) && !FAILED(hr = get_prop(p, tag, &v))) {
        *value = v->Value.l;
        mapi.FreeBuffer(v);
    }
    p->lpVtbl->Release(p);
    return hr;
}

int SetMAPIIDPropertyLong(IUnknown *pIMessage, int id, int value)
{
    IMAPIProp *p;
    SPropValue v;
    HRESULT hr;
    if (FAILED(hr = query(pIMessage, &IID_IMessage, (void **)&p))) return hr;
    memset(&v, 0, sizeof v);
    if (!FAILED(hr = named_tag(p, &PSETID_Common, NULL, id, MAPI_CREATE, PT_LONG, &v.ulPropTag))) {
        v.Value.l = value;
        hr = set_prop(p, &v);
    }
    p->lpVtbl->Release(p);
    return hr;
}

/* ---- the IMAP UID (PR_INTERNET_ARTICLE_NUMBER, an unsigned 32-bit number) */
int CrackImapUID(IUnknown *pIMessage, int64_t *pUID)
{
    IMAPIProp *p;
    SPropValue *v;
    HRESULT hr;
    if (!pUID) return MAPI_E_INVALID_PARAMETER;
    if (FAILED(hr = query(pIMessage, &IID_IMessage, (void **)&p))) return hr;
    if (!FAILED(hr = get_prop(p, PR_INTERNET_ARTICLE_NUMBER, &v))) {
        *pUID = (uint32_t)v->Value.l;
        mapi.FreeBuffer(v);
    }
    p->lpVtbl->Release(p);
    return hr;
}

/* ---- attachments */
/* Attachment number `index` of the message: returns 0 with *pMsg = its embedded message, ~0 with
   *pAttach = the attachment (any other kind), -2 past the last attachment, or the failing HRESULT. */
int ExtractIMessageAttachment(IUnknown *pIUnknownBaseMessage, int index, IUnknown **pMsg, IUnknown **pAttach)
{
    IMessage *msg;
    IMAPIProp *att;
    SPropValue *v;
    HRESULT hr;
    *pMsg = *pAttach = NULL;
    if (index < 0) return MAPI_E_INVALID_PARAMETER;
    if (FAILED(query(pIUnknownBaseMessage, &IID_IMessage, (void **)&msg))) return -2; /* nothing to walk */
    hr = msg->lpVtbl->OpenAttach(msg, (ULONG)index, &IID_IAttach, MAPI_BEST_ACCESS, &att);
    msg->lpVtbl->Release(msg);
    if (hr == MAPI_E_NOT_FOUND) return -2;
    if (FAILED(hr)) return hr;
    if (!FAILED(get_prop(att, PR_ATTACH_METHOD, &v))) {
        int embedded = v->Value.l == ATTACH_EMBEDDED_MSG;
        mapi.FreeBuffer(v);
        if (embedded) {
            hr = att->lpVtbl->OpenProperty(att, PR_ATTACH_DATA_OBJ, &IID_IMessage, 0, 0, (void **)pMsg);
            att->lpVtbl->Release(att);
            if (FAILED(hr)) *pMsg = NULL;
            return FAILED(hr) ? hr : 0;
        }
    }
    *pAttach = (IUnknown *)att;
    return ~0;
}

/* Size of the attachment's data, its long file name (else its 8.3 name) and MIME type. A name that does
   not fit is cut; the *Full sizes are the chars needed with the terminator. */
int GetAttachmentInformation(IUnknown *pIUnknownAttachment, int *size, WCHAR *name, int nameBufSize, int *nameFull, WCHAR *type, int typeBufSize, int *typeFull)
{
    IMAPIProp *att;
    SPropValue *data, *v = NULL;
    HRESULT hr;
    *size = *nameFull = *typeFull = 0;
    if (FAILED(hr = query(pIUnknownAttachment, &IID_IAttach, (void **)&att))) return hr;
    if (!FAILED(hr = get_prop(att, PR_ATTACH_DATA_BIN, &data))) {
        *size = (int)data->Value.bin.cb;
        mapi.FreeBuffer(data);
        if (FAILED(get_prop(att, PR_ATTACH_LONG_FILENAME_W, &v))) get_prop(att, PR_ATTACH_FILENAME_W, &v);
        copy_out(v ? v->Value.lpszW : NULL, name, nameBufSize, nameFull);
        if (v) mapi.FreeBuffer(v);
        get_prop(att, PR_ATTACH_MIME_TAG_W, &v);
        copy_out(v ? v->Value.lpszW : NULL, type, typeBufSize, typeFull);
        if (v) mapi.FreeBuffer(v);
    }
    att->lpVtbl->Release(att);
    return hr;
}

/* Copies the attachment's data (GetAttachmentInformation's size) into data. */
int GetAttachmentData(IUnknown *pIUnknown, uint8_t *data)
{
    IMAPIProp *att;
    SPropValue *v;
    HRESULT hr;
    if (!data) return MAPI_E_INVALID_PARAMETER;
    if (FAILED(hr = query(pIUnknown, &IID_IAttach, (void **)&att))) return hr;
    if (!FAILED(hr = get_prop(att, PR_ATTACH_DATA_BIN, &v))) {
        if (v->Value.bin.cb) memcpy(data, v->Value.bin.lpb, v->Value.bin.cb);
        mapi.FreeBuffer(v);
    }
    att->lpVtbl->Release(att);
    return hr;
}

/* ---- UCxN data: string named properties (PS_PUBLIC_STRINGS) of a message store */
int GetUCxNDataNamedProperty(IUnknown *pIMsgStore, const WCHAR *name, WCHAR *buf, int bufSize, int *valueSize)
{
    return get_named_string(pIMsgStore, &IID_IMAPIProp, &PS_PUBLIC_STRINGS, name, buf, bufSize, valueSize);
}

/* Logs on to the profile, opens its default message store and reads the property there. */
int GetUCxNDataNamedPropertyForSSO(const WCHAR *profileName, const WCHAR *name, WCHAR *buf, int bufSize, int *valueSize)
{
    IMAPISession *session = NULL;
    IMAPITable *table = NULL;
    SRowSet *rows = NULL;
    IUnknown *store = NULL;
    struct { ULONG cValues; ULONG aulPropTag[2]; } cols = {2, {PR_ENTRYID, PR_DEFAULT_STORE}};
    HRESULT hr;
    *valueSize = 0;
    if (buf && bufSize > 0) buf[0] = 0;
    if (!profileName || !name) return MAPI_E_INVALID_PARAMETER;
    if (!load_mapi32() || !mapi.Initialize || !mapi.LogonEx) return MAPI_E_NOT_INITIALIZED;
    if (FAILED(hr = mapi.Initialize(NULL))) return hr;
    hr = mapi.LogonEx(0, profileName, NULL, MAPI_EXTENDED | MAPI_UNICODE | MAPI_NEW_SESSION | MAPI_EXPLICIT_PROFILE | MAPI_NO_MAIL, &session);
    if (!FAILED(hr) && !FAILED(hr = session->lpVtbl->GetMsgStoresTable(session, 0, &table))
        && !FAILED(hr = table->lpVtbl->SetColumns(table, (SPropTagArray *)&cols, 0))
        && !FAILED(hr = table->lpVtbl->QueryRows(table, 100, 0, &rows))) {
        hr = MAPI_E_NOT_FOUND;
        for (ULONG r = 0; r < rows->cRows && hr == MAPI_E_NOT_FOUND; r++) {
            SPropValue *v = rows->aRow[r].lpProps;
            if (rows->aRow[r].cValues == 2 && v[0].ulPropTag == PR_ENTRYID && v[1].ulPropTag == PR_DEFAULT_STORE && v[1].Value.b)
                hr = session->lpVtbl->OpenMsgStore(session, 0, v[0].Value.bin.cb, v[0].Value.bin.lpb, NULL, MDB_NO_DIALOG | MAPI_BEST_ACCESS, &store);
        }
        if (!FAILED(hr)) hr = GetUCxNDataNamedProperty(store, name, buf, bufSize, valueSize);
    }
    if (rows) {
        for (ULONG r = 0; r < rows->cRows; r++) mapi.FreeBuffer(rows->aRow[r].lpProps);
        mapi.FreeBuffer(rows);
    }
    if (store) store->lpVtbl->Release(store);
    if (table) table->lpVtbl->Release(table);
    if (session) {
        session->lpVtbl->Logoff(session, 0, 0, 0);
        session->lpVtbl->Release(session);
    }
    if (mapi.Uninitialize) mapi.Uninitialize();
    return hr;
}
