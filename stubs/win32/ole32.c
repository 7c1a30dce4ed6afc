/*
 * Stand-in for Windows' ole32.dll: CoCreateInstance and PropVariantClear, as called through
 * AlneNex.Win32.Ole32 (slimVOLUME's Core Audio bridge) and by Mono itself for ComImport classes.
 * Windows is not the host here. The only class it can create is the Core Audio device
 * enumerator (CLSID_MMDeviceEnumerator), which lists two render endpoints kept in memory,
 * "Speakers" (the default) and "Headphones", each with an IAudioEndpointVolume (master level
 * and mute) and an IPropertyStore holding its friendly name. Every other class id answers
 * REGDB_E_CLASSNOTREG, so e.g. the Windows shell link is not there.
 * COM objects are static structs whose first member points to their vtable; the calling
 * convention is the platform's C one. Built into bin/libole32.so, where Mono finds it for
 * "ole32.dll".
 */
#include <stdint.h>
#include <stdlib.h>
#include <stdio.h>
#include <string.h>
#include <pthread.h>

typedef int32_t HRESULT;
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;
typedef struct { GUID fmtid; uint32_t pid; } PROPERTYKEY;
typedef struct { uint16_t vt, r1, r2, r3; void *p; void *p2; } PROPVARIANT;

#define S_OK 0
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_POINTER ((HRESULT)0x80004003)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)
#define VT_EMPTY 0
#define VT_LPWSTR 31
#define ERENDER 0

static const GUID CLSID_MMDeviceEnumerator = { 0xBCDE0395, 0xE52F, 0x467C, { 0x8E, 0x3D, 0xC4, 0x57, 0x92, 0x91, 0x69, 0x2E } };
static const GUID IID_IUnknown = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46 } };
static const GUID IID_IMMDeviceEnumerator = { 0xA95664D2, 0x9614, 0x4F35, { 0xA7, 0x46, 0xDE, 0x8D, 0xB6, 0x36, 0x17, 0xE6 } };
static const GUID IID_IAudioEndpointVolume = { 0x5CDF2C82, 0x841E, 0x4546, { 0x97, 0x22, 0x0C, 0xF7, 0x40, 0x78, 0x22, 0x9A } };
static const GUID PKEY_Device_FriendlyName = { 0xA45C254E, 0xDF1C, 0x4EFD, { 0x80, 0x20, 0x67, 0xD1, 0x46, 0xA8, 0x50, 0xE0 } };

typedef struct { void **vtbl; } Object;
typedef struct { void **vtbl; } Enumerator;
typedef struct { void **vtbl; int count; } Collection;
typedef struct Endpoint Endpoint;
typedef struct { void **vtbl; Endpoint *endpoint; } Part;   /* property store or volume */
struct Endpoint { void **vtbl; const char *name; float level; int32_t mute; Part store; Part volume; };

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;

/* IUnknown: the objects are static, so the reference count is not kept. */
static HRESULT QueryInterface(Object *self, const GUID *riid, void **ppv)
{
	if (ppv == NULL)
		return E_POINTER;
	*ppv = self;
	return S_OK;
}
static uint32_t AddRef(Object *self) { return 1; }
static uint32_t Release(Object *self) { return 1; }

static void trace(Endpoint *endpoint)
{
	if (getenv("SLIMKEYS_STANDIN_TRACE"))
		fprintf(stderr, "ole32 stand-in: %s level %.3f mute %d\n", endpoint->name, endpoint->level, endpoint->mute);
}

/* IAudioEndpointVolume */
static HRESULT NotImplemented(void) { return (HRESULT)0x80004001; }
static HRESULT GetChannelCount(Part *self, uint32_t *count) { if (!count) return E_POINTER; *count = 2; return S_OK; }
static HRESULT SetMasterVolumeLevelScalar(Part *self, float level, const GUID *context)
{
	if (level < 0.0f || level > 1.0f)
		return E_INVALIDARG;
	pthread_mutex_lock(&g_lock);
	self->endpoint->level = level;
	trace(self->endpoint);
	pthread_mutex_unlock(&g_lock);
	return S_OK;
}
static HRESULT GetMasterVolumeLevelScalar(Part *self, float *level)
{
	if (level == NULL)
		return E_POINTER;
	pthread_mutex_lock(&g_lock);
	*level = self->endpoint->level;
	pthread_mutex_unlock(&g_lock);
	return S_OK;
}
static HRESULT SetMute(Part *self, int32_t mute, const GUID *context)
{
	pthread_mutex_lock(&g_lock);
	self->endpoint->mute = mute != 0;
	trace(self->endpoint);
	pthread_mutex_unlock(&g_lock);
	return S_OK;
}
static HRESULT GetMute(Part *self, int32_t *mute)
{
	if (mute == NULL)
		return E_POINTER;
	pthread_mutex_lock(&g_lock);
	*mute = self->endpoint->mute;
	pthread_mutex_unlock(&g_lock);
	return S_OK;
}
static void *VolumeVtbl[] = {
	QueryInterface, AddRef, Release,
	NotImplemented, NotImplemented,                 /* Register/UnregisterControlChangeNotify */
	GetChannelCount,
	NotImplemented,                                 /* SetMasterVolumeLevel (dB) */
	SetMasterVolumeLevelScalar,
	NotImplemented,                                 /* GetMasterVolumeLevel (dB) */
	GetMasterVolumeLevelScalar,
	NotImplemented, NotImplemented, NotImplemented, NotImplemented, /* channel levels */
	SetMute, GetMute,
	NotImplemented, NotImplemented, NotImplemented, NotImplemented, NotImplemented,
};

/* IPropertyStore */
static HRESULT GetValue(Part *self, const PROPERTYKEY *key, PROPVARIANT *pv)
{
	const char *name = self->endpoint->name;
	uint16_t *text;
	size_t i, length = strlen(name);

	if (key == NULL || pv == NULL)
		return E_POINTER;
	memset(pv, 0, sizeof(*pv));
	if (memcmp(&key->fmtid, &PKEY_Device_FriendlyName, sizeof(GUID)) != 0 || key->pid != 14)
		return S_OK;                                /* VT_EMPTY: the property is not set */
	text = malloc((length + 1) * sizeof(uint16_t)); /* UTF-16, freed by PropVariantClear */
	for (i = 0; i <= length; i++)
		text[i] = (uint16_t)(unsigned char)name[i];
	pv->vt = VT_LPWSTR;
	pv->p = text;
	return S_OK;
}
static void *StoreVtbl[] = { QueryInterface, AddRef, Release, NotImplemented, NotImplemented, GetValue, NotImplemented, NotImplemented };

/* IMMDevice */
static HRESULT Activate(Endpoint *self, const GUID *iid, uint32_t clsctx, void *params, void **ppv)
{
	if (ppv == NULL)
		return E_POINTER;
	*ppv = NULL;
	if (memcmp(iid, &IID_IAudioEndpointVolume, sizeof(GUID)) != 0)
		return E_NOINTERFACE;
	*ppv = &self->volume;
	return S_OK;
}
static HRESULT OpenPropertyStore(Endpoint *self, uint32_t access, void **ppv)
{
	if (ppv == NULL)
		return E_POINTER;
	*ppv = &self->store;
	return S_OK;
}
static HRESULT GetState(Endpoint *self, uint32_t *state) { if (!state) return E_POINTER; *state = 1; return S_OK; }
static void *DeviceVtbl[] = { QueryInterface, AddRef, Release, Activate, OpenPropertyStore, NotImplemented, GetState };

static Endpoint g_endpoints[2] = {
	{ DeviceVtbl, "Speakers", 0.5f, 0, { StoreVtbl, &g_endpoints[0] }, { VolumeVtbl, &g_endpoints[0] } },
	{ DeviceVtbl, "Headphones", 0.25f, 0, { StoreVtbl, &g_endpoints[1] }, { VolumeVtbl, &g_endpoints[1] } },
};

/* IMMDeviceCollection */
static HRESULT GetCount(Collection *self, uint32_t *count) { if (!count) return E_POINTER; *count = self->count; return S_OK; }
static HRESULT Item(Collection *self, uint32_t index, void **ppv)
{
	if (ppv == NULL)
		return E_POINTER;
	*ppv = NULL;
	if (index >= (uint32_t)self->count)
		return E_INVALIDARG;
	*ppv = &g_endpoints[index];
	return S_OK;
}
static void *CollectionVtbl[] = { QueryInterface, AddRef, Release, GetCount, Item };
static Collection g_renderCollection = { CollectionVtbl, 2 };
static Collection g_emptyCollection = { CollectionVtbl, 0 };

/* IMMDeviceEnumerator */
static HRESULT EnumAudioEndpoints(Enumerator *self, int32_t flow, uint32_t stateMask, void **ppv)
{
	if (ppv == NULL)
		return E_POINTER;
	*ppv = (flow == ERENDER || flow == 2 /* eAll */) && (stateMask & 1) ? &g_renderCollection : &g_emptyCollection;
	return S_OK;
}
static HRESULT GetDefaultAudioEndpoint(Enumerator *self, int32_t flow, int32_t role, void **ppv)
{
	if (ppv == NULL)
		return E_POINTER;
	*ppv = NULL;
	if (flow != ERENDER)
		return (HRESULT)0x80070490;                 /* E_NOTFOUND: no capture endpoint */
	*ppv = &g_endpoints[0];
	return S_OK;
}
static void *EnumeratorVtbl[] = { QueryInterface, AddRef, Release, EnumAudioEndpoints, GetDefaultAudioEndpoint, NotImplemented, NotImplemented, NotImplemented };
static Enumerator g_enumerator = { EnumeratorVtbl };

HRESULT CoCreateInstance(const GUID *rclsid, void *pUnkOuter, uint32_t dwClsContext, const GUID *riid, void **ppv)
{
	if (ppv == NULL)
		return E_POINTER;
	*ppv = NULL;
	if (rclsid == NULL || memcmp(rclsid, &CLSID_MMDeviceEnumerator, sizeof(GUID)) != 0)
		return REGDB_E_CLASSNOTREG;
	if (memcmp(riid, &IID_IUnknown, sizeof(GUID)) != 0 && memcmp(riid, &IID_IMMDeviceEnumerator, sizeof(GUID)) != 0)
		return E_NOINTERFACE;
	*ppv = &g_enumerator;
	return S_OK;
}

HRESULT PropVariantClear(PROPVARIANT *pv)
{
	if (pv == NULL)
		return E_POINTER;
	if (pv->vt == VT_LPWSTR)
		free(pv->p);
	memset(pv, 0, sizeof(*pv));
	return S_OK;
}
