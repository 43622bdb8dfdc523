/* The MAPI definitions VmoLib's MAPI functions use (Windows SDK mapidefs.h/mapix.h names, x86_64 layout;
   WCHAR strings are UTF-16, so uint16_t). */
#ifndef VMOLIB_MAPI_H
#define VMOLIB_MAPI_H
#include <stdint.h>

typedef int32_t HRESULT;
typedef uint32_t ULONG;
typedef uint16_t WCHAR;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

typedef struct { ULONG cb; uint8_t *lpb; } SBinary;
typedef struct {
    ULONG ulPropTag, dwAlignPad;
    union { int32_t l; uint16_t b; int64_t li; char *lpszA; WCHAR *lpszW; SBinary bin; int32_t err; } Value;
} SPropValue; /* 24 bytes: the union holds SBinary (cb, lpb) */
typedef struct { ULONG cValues; ULONG aulPropTag[1]; } SPropTagArray;
typedef struct { ULONG ulIndex, ulPropTag; int32_t scode; } SPropProblem;
typedef struct { ULONG cProblem; SPropProblem aProblem[1]; } SPropProblemArray;
typedef struct { GUID *lpguid; ULONG ulKind; union { int32_t lID; WCHAR *lpwstrName; } Kind; } MAPINAMEID;
typedef struct { ULONG ulAdrEntryPad, cValues; SPropValue *lpProps; } SRow;
typedef struct { ULONG cRows; SRow aRow[1]; } SRowSet;

#define MAPIPROP_METHODS(T) \
    HRESULT (*QueryInterface)(T *, const GUID *, void **); \
    ULONG (*AddRef)(T *); \
    ULONG (*Release)(T *); \
    HRESULT (*GetLastError)(T *, HRESULT, ULONG, void **); \
    HRESULT (*SaveChanges)(T *, ULONG); \
    HRESULT (*GetProps)(T *, SPropTagArray *, ULONG, ULONG *, SPropValue **); \
    HRESULT (*GetPropList)(T *, ULONG, SPropTagArray **); \
    HRESULT (*OpenProperty)(T *, ULONG, const GUID *, ULONG, ULONG, void **); \
    HRESULT (*SetProps)(T *, ULONG, SPropValue *, SPropProblemArray **); \
    HRESULT (*DeleteProps)(T *, SPropTagArray *, SPropProblemArray **); \
    void *CopyTo, *CopyProps, *GetNamesFromIDs; \
    HRESULT (*GetIDsFromNames)(T *, ULONG, MAPINAMEID **, ULONG, SPropTagArray **);

typedef struct IUnknown { const struct { HRESULT (*QueryInterface)(struct IUnknown *, const GUID *, void **);
    ULONG (*AddRef)(struct IUnknown *); ULONG (*Release)(struct IUnknown *); } *lpVtbl; } IUnknown;
typedef struct IMAPIProp { const struct { MAPIPROP_METHODS(struct IMAPIProp) } *lpVtbl; } IMAPIProp;
typedef struct IMessage {
    const struct {
        MAPIPROP_METHODS(struct IMessage)
        HRESULT (*GetAttachmentTable)(struct IMessage *, ULONG, void **);
        HRESULT (*OpenAttach)(struct IMessage *, ULONG, const GUID *, ULONG, IMAPIProp **);
    } *lpVtbl;
} IMessage;

typedef struct IMAPITable {
    const struct {
        HRESULT (*QueryInterface)(struct IMAPITable *, const GUID *, void **);
        ULONG (*AddRef)(struct IMAPITable *);
        ULONG (*Release)(struct IMAPITable *);
        void *GetLastError, *Advise, *Unadvise, *GetStatus;
        HRESULT (*SetColumns)(struct IMAPITable *, SPropTagArray *, ULONG);
        void *QueryColumns, *GetRowCount, *SeekRow, *SeekRowApprox, *QueryPosition, *FindRow, *Restrict,
             *CreateBookmark, *FreeBookmark, *SortTable, *QuerySortOrder;
        HRESULT (*QueryRows)(struct IMAPITable *, int32_t, ULONG, SRowSet **);
    } *lpVtbl;
} IMAPITable;

typedef struct IMAPISession {
    const struct {
        HRESULT (*QueryInterface)(struct IMAPISession *, const GUID *, void **);
        ULONG (*AddRef)(struct IMAPISession *);
        ULONG (*Release)(struct IMAPISession *);
        void *GetLastError;
        HRESULT (*GetMsgStoresTable)(struct IMAPISession *, ULONG, IMAPITable **);
        HRESULT (*OpenMsgStore)(struct IMAPISession *, uintptr_t, ULONG, uint8_t *, const GUID *, ULONG, IUnknown **);
        void *OpenAddressBook, *OpenProfileSection, *GetStatusObject, *OpenEntry, *CompareEntryIDs, *Advise,
             *Unadvise, *MessageOptions, *QueryDefaultMessageOpt, *EnumAdrTypes, *QueryIdentity;
        HRESULT (*Logoff)(struct IMAPISession *, uintptr_t, ULONG, ULONG);
    } *lpVtbl;
} IMAPISession;

#define S_OK 0
#define FAILED(hr) ((hr) < 0)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define MAPI_E_CALL_FAILED ((HRESULT)0x80004005)
#define MAPI_E_NOT_FOUND ((HRESULT)0x8004010F)
#define MAPI_E_NOT_INITIALIZED ((HRESULT)0x80040605)
#define MAPI_E_INVALID_PARAMETER ((HRESULT)0x80070057)
/* HRESULT_FROM_WIN32(ERROR_INSUFFICIENT_BUFFER): the value does not fit; *ValueSize tells the size needed. */
#define MAPI_E_BUFFER_TOO_SMALL ((HRESULT)0x8007007A)

#define MAPI_UNICODE 0x80000000u
#define MAPI_CREATE 0x2u
#define MAPI_BEST_ACCESS 0x10u
#define MAPI_EXTENDED 0x20u
#define MAPI_NEW_SESSION 0x2u
#define MAPI_EXPLICIT_PROFILE 0x10u
#define MAPI_NO_MAIL 0x8000u
#define MDB_NO_DIALOG 0x1u
#define KEEP_OPEN_READWRITE 0x2u
#define MNID_ID 0
#define MNID_STRING 1

#define PT_UNSPECIFIED 0x0000
#define PT_LONG 0x0003
#define PT_ERROR 0x000A
#define PT_BOOLEAN 0x000B
#define PT_OBJECT 0x000D
#define PT_UNICODE 0x001F
#define PT_BINARY 0x0102
#define PROP_TYPE(t) ((t) & 0xFFFFu)
#define PROP_TAG(type, id) (((ULONG)(id) << 16) | (type))
#define CHANGE_PROP_TYPE(t, type) (((t) & 0xFFFF0000u) | (type))

#define PR_ENTRYID PROP_TAG(PT_BINARY, 0x0FFF)
#define PR_DEFAULT_STORE PROP_TAG(PT_BOOLEAN, 0x3400)
#define PR_INTERNET_ARTICLE_NUMBER PROP_TAG(PT_LONG, 0x0E23) /* the IMAP UID in IMAP message stores */
#define PR_ATTACH_DATA_BIN PROP_TAG(PT_BINARY, 0x3701)
#define PR_ATTACH_DATA_OBJ PROP_TAG(PT_OBJECT, 0x3701)
#define PR_ATTACH_FILENAME_W PROP_TAG(PT_UNICODE, 0x3704)
#define PR_ATTACH_METHOD PROP_TAG(PT_LONG, 0x3705)
#define PR_ATTACH_LONG_FILENAME_W PROP_TAG(PT_UNICODE, 0x3707)
#define PR_ATTACH_MIME_TAG_W PROP_TAG(PT_UNICODE, 0x370E)
#define ATTACH_EMBEDDED_MSG 5

#endif
