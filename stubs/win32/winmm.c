/*
 * Stand-in for the mixer functions of Windows' winmm.dll (mixerOpen, mixerClose,
 * mixerGetLineInfo, mixerGetLineControls, mixerGetControlDetails, mixerSetControlDetails),
 * as called by slimVOLUME's WmmVolumeControls through AlneNex.Win32.WinMM.
 * Windows is not the host here: there is one mixer, kept in memory, with one speaker
 * destination line that has a volume control (0..65535) and a mute control.
 * The structures follow AlneNex.Win32.WinMM's declarations (natural alignment).
 * Built into bin/libwinmm.so, where Mono finds it for "winmm.dll".
 */
#include <stdint.h>
#include <stdlib.h>
#include <stdio.h>
#include <string.h>
#include <pthread.h>

#define MMSYSERR_NOERROR 0
#define MMSYSERR_INVALHANDLE 5
#define MMSYSERR_INVALPARAM 11
#define MMSYSERR_NOTSUPPORTED 8
#define MIXERR_INVALLINE 1024
#define MIXERR_INVALCONTROL 1025

#define MIXER_GETLINEINFOF_COMPONENTTYPE 3
#define MIXER_GETLINECONTROLSF_ONEBYTYPE 2
#define MIXERLINE_COMPONENTTYPE_DST_SPEAKERS 4
#define MIXERCONTROL_CONTROLTYPE_VOLUME 0x50030001u
#define MIXERCONTROL_CONTROLTYPE_MUTE 0x20010002u

#define SPEAKER_LINE_ID 0xFFFF0000u
#define VOLUME_CONTROL_ID 1u
#define MUTE_CONTROL_ID 2u

typedef struct {              /* the leading fields of MIXERLINE; the names follow */
	uint32_t cbStruct, dwDestination, dwSource, dwLineID, fdwLine;
	uintptr_t dwUser;
	uint32_t dwComponentType, cChannels, cConnections, cControls;
} MIXERLINE_HEAD;

typedef struct {
	uint32_t cbStruct, dwLineID, dwControlType, cControls, cbmxctrl;
	void *pamxctrl;
} MIXERLINECONTROLS;

typedef struct {              /* the leading fields of MIXERCONTROL; the names follow */
	uint32_t cbStruct, dwControlID, dwControlType, fdwControl, cMultipleItems;
} MIXERCONTROL_HEAD;

typedef struct {              /* the fields of MIXERCONTROL after the names */
	int32_t lMinimum, lMaximum;
	uint32_t dwReservedBounds[4], cSteps, dwReservedMetrics[5];
} MIXERCONTROL_TAIL;

#define MIXER_NAME_CHARS (16 + 64) /* szShortName and szName */

typedef struct {
	uint32_t cbStruct, dwControlID, cChannels;
	void *hwndOwner;
	uint32_t cbDetails;
	void *paDetails;
} MIXERCONTROLDETAILS;

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static uint32_t g_volume = 0x8000;
static int32_t g_mute = 0;
static int g_open = 0;
static void *const g_handle = (void *)(uintptr_t)0x4D495800; /* "MIX" */

static void trace(void)
{
	if (getenv("SLIMKEYS_STANDIN_TRACE"))
		fprintf(stderr, "winmm stand-in: volume %u mute %d\n", g_volume, g_mute);
}

int mixerOpen(void **phmx, uint32_t uMxId, void *dwCallback, void *dwInstance, uint32_t fdwOpen)
{
	if (phmx == NULL)
		return MMSYSERR_INVALPARAM;
	if (uMxId != 0)
		return 2; /* MMSYSERR_BADDEVICEID */
	pthread_mutex_lock(&g_lock);
	g_open++;
	pthread_mutex_unlock(&g_lock);
	*phmx = g_handle;
	return MMSYSERR_NOERROR;
}

int mixerClose(void *hmx)
{
	if (hmx != g_handle)
		return MMSYSERR_INVALHANDLE;
	pthread_mutex_lock(&g_lock);
	if (g_open > 0)
		g_open--;
	pthread_mutex_unlock(&g_lock);
	return MMSYSERR_NOERROR;
}

int mixerGetLineInfo(void *hmxobj, MIXERLINE_HEAD *pmxl, uint32_t fdwInfo)
{
	if (hmxobj != g_handle)
		return MMSYSERR_INVALHANDLE;
	if (pmxl == NULL)
		return MMSYSERR_INVALPARAM;
	if ((fdwInfo & 0xF) != MIXER_GETLINEINFOF_COMPONENTTYPE)
		return MMSYSERR_NOTSUPPORTED;
	if (pmxl->dwComponentType != MIXERLINE_COMPONENTTYPE_DST_SPEAKERS)
		return MIXERR_INVALLINE;
	pmxl->dwDestination = 0;
	pmxl->dwSource = 0;
	pmxl->dwLineID = SPEAKER_LINE_ID;
	pmxl->fdwLine = 1; /* MIXERLINE_LINEF_ACTIVE */
	pmxl->cChannels = 1;
	pmxl->cConnections = 0;
	pmxl->cControls = 2;
	return MMSYSERR_NOERROR;
}

int mixerGetLineControls(void *hmxobj, MIXERLINECONTROLS *pmxlc, uint32_t fdwControls)
{
	MIXERCONTROL_HEAD *control;
	MIXERCONTROL_TAIL *tail;
	const char *name;
	size_t width, i;

	if (hmxobj != g_handle)
		return MMSYSERR_INVALHANDLE;
	if (pmxlc == NULL || pmxlc->pamxctrl == NULL || pmxlc->cbmxctrl < sizeof(MIXERCONTROL_HEAD) + sizeof(MIXERCONTROL_TAIL))
		return MMSYSERR_INVALPARAM;
	if ((fdwControls & 0xF) != MIXER_GETLINECONTROLSF_ONEBYTYPE)
		return MMSYSERR_NOTSUPPORTED;
	if (pmxlc->dwLineID != SPEAKER_LINE_ID)
		return MIXERR_INVALLINE;
	if (pmxlc->dwControlType != MIXERCONTROL_CONTROLTYPE_VOLUME && pmxlc->dwControlType != MIXERCONTROL_CONTROLTYPE_MUTE)
		return MIXERR_INVALCONTROL;
	/* The names are ANSI or wide (the caller's CharSet): cbmxctrl tells which. */
	width = (pmxlc->cbmxctrl - sizeof(MIXERCONTROL_HEAD) - sizeof(MIXERCONTROL_TAIL)) / MIXER_NAME_CHARS;
	if (width != 1 && width != 2)
		return MMSYSERR_INVALPARAM;
	memset(pmxlc->pamxctrl, 0, pmxlc->cbmxctrl);
	control = (MIXERCONTROL_HEAD *)pmxlc->pamxctrl;
	tail = (MIXERCONTROL_TAIL *)((char *)pmxlc->pamxctrl + pmxlc->cbmxctrl - sizeof(MIXERCONTROL_TAIL));
	if (pmxlc->dwControlType == MIXERCONTROL_CONTROLTYPE_VOLUME) {
		control->dwControlID = VOLUME_CONTROL_ID;
		name = "Volume";
		tail->lMaximum = 0xFFFF;
		tail->cSteps = 0xFFFF;
	} else {
		control->dwControlID = MUTE_CONTROL_ID;
		name = "Mute";
		tail->lMaximum = 1;
		tail->cSteps = 2;
	}
	for (i = 0; name[i]; i++) {            /* szShortName, then szName */
		((char *)(control + 1))[i * width] = name[i];
		((char *)(control + 1))[(16 + i) * width] = name[i];
	}
	control->cbStruct = pmxlc->cbmxctrl;
	control->dwControlType = pmxlc->dwControlType;
	control->fdwControl = 1; /* MIXERCONTROL_CONTROLF_UNIFORM */
	control->cMultipleItems = 0;
	return MMSYSERR_NOERROR;
}

int mixerGetControlDetails(void *hmxobj, MIXERCONTROLDETAILS *pmxcd, uint32_t fdwDetails)
{
	int result = MMSYSERR_NOERROR;

	if (hmxobj != g_handle)
		return MMSYSERR_INVALHANDLE;
	if (pmxcd == NULL || pmxcd->paDetails == NULL || pmxcd->cbDetails < 4)
		return MMSYSERR_INVALPARAM;
	pthread_mutex_lock(&g_lock);
	if (pmxcd->dwControlID == VOLUME_CONTROL_ID)
		*(uint32_t *)pmxcd->paDetails = g_volume;
	else if (pmxcd->dwControlID == MUTE_CONTROL_ID)
		*(int32_t *)pmxcd->paDetails = g_mute;
	else
		result = MIXERR_INVALCONTROL;
	pthread_mutex_unlock(&g_lock);
	return result;
}

int mixerSetControlDetails(void *hmxobj, MIXERCONTROLDETAILS *pmxcd, uint32_t fdwDetails)
{
	int result = MMSYSERR_NOERROR;
	uint32_t value;

	if (hmxobj != g_handle)
		return MMSYSERR_INVALHANDLE;
	if (pmxcd == NULL || pmxcd->paDetails == NULL || pmxcd->cbDetails < 4)
		return MMSYSERR_INVALPARAM;
	pthread_mutex_lock(&g_lock);
	if (pmxcd->dwControlID == VOLUME_CONTROL_ID) {
		value = *(uint32_t *)pmxcd->paDetails;
		g_volume = value > 0xFFFF ? 0xFFFF : value;
	} else if (pmxcd->dwControlID == MUTE_CONTROL_ID)
		g_mute = *(int32_t *)pmxcd->paDetails != 0;
	else
		result = MIXERR_INVALCONTROL;
	if (result == MMSYSERR_NOERROR)
		trace();
	pthread_mutex_unlock(&g_lock);
	return result;
}
