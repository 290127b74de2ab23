/*
 * Plain stand-in for the engine Garvelix.dll, built as libGarvelix.so so that Mono resolves the project's
 * DllImport("Garvelix.dll") and DllImport("Garvelix") to it. The engine is a whole host program and is not rebuilt:
 * this library only exports the entry points the project imports, so that the program's own code can run here.
 * - appGetVersion / appGetBaseVersion: the environment variables GARVELIX_VERSION / GARVELIX_BASE_VERSION.
 * - RegisterApiService keeps the FromGarvelix table and fills every slot of the ToGarvelix table with a function that
 *   does nothing and returns zero (so nothing is licenced, activated or purchased), but the content-pack licence
 *   query, which answers Error (1), since its zero would mean a free pack.
 * - Register{Data,File,Image,VideoUpload}Service take the callback tables they are handed and use none of them.
 * - Launch / LaunchWithParent call OnInitialise, OnPostInitialise("") and OnExit, as an engine starts and stops.
 * - appLog writes its text to standard error.
 * The API tables start with their size in bytes and a marker and end with a marker, the slots between them.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* FromGarvelix slots, in the order of ApiManager.From.cs: four array helpers come first. */
enum { OnInitialise = 4, OnPostInitialise = 5, OnExit = 6 };

static void *ms_FromGarvelix;

static void *Keep(const void *table)
{
	int32_t size;
	memcpy(&size, table, sizeof size);
	void *copy = malloc(size);
	memcpy(copy, table, size);
	return copy;
}

static void *Slot(void *table, int index)
{
	void *slot;
	memcpy(&slot, (char *)table + 8 + index * sizeof slot, sizeof slot);
	return slot;
}

static intptr_t Nothing(void)
{
	return 0;
}

/* ToGarvelix's m_GetContentPackLicenceType slot: ContentPackLicence.Error, never Available. */
enum { GetContentPackLicenceType = 30 };

static intptr_t NoContentPackLicence(void)
{
	return 1;
}

/* Mono hands each table passed by ref as a pointer to the pointer to its marshalled copy. */
void RegisterApiService(void **fromGarvelix, void **toGarvelix)
{
	free(ms_FromGarvelix);
	ms_FromGarvelix = Keep(*fromGarvelix);

	int32_t size;
	memcpy(&size, *toGarvelix, sizeof size);
	void *nothing = (void *)Nothing;
	for (char *slot = (char *)*toGarvelix + 8; slot + sizeof nothing <= (char *)*toGarvelix + size - 4; slot += sizeof nothing)
		memcpy(slot, &nothing, sizeof nothing);
	void *refuse = (void *)NoContentPackLicence;
	memcpy((char *)*toGarvelix + 8 + GetContentPackLicenceType * sizeof refuse, &refuse, sizeof refuse);
}

void RegisterDataService(const void *callbacks) {}
void RegisterFileService(const void *callbacks) {}
void RegisterImageService(const void *callbacks) {}
void RegisterVideoUploadService(const void *callbacks) {}

void Launch(void *hInstance)
{
	static const uint16_t empty[1] = { 0 };
	if (!ms_FromGarvelix)
		return;
	((void (*)(void))Slot(ms_FromGarvelix, OnInitialise))();
	((void (*)(const uint16_t *))Slot(ms_FromGarvelix, OnPostInitialise))(empty);
	((void (*)(void))Slot(ms_FromGarvelix, OnExit))();
}

void LaunchWithParent(void *hInstance, void *hWnd) { Launch(hInstance); }

/* The version strings are handed out as UTF-16, as the program reads them (Marshal.PtrToStringUni). */
static const uint16_t *Version(const char *name, uint16_t **cache)
{
	const char *value = getenv(name);
	size_t length = value ? strlen(value) : 0;
	free(*cache);
	*cache = calloc(length + 1, sizeof **cache);
	for (size_t i = 0; i < length; i++)
		(*cache)[i] = (unsigned char)value[i];
	return *cache;
}

const uint16_t *appGetVersion(void) { static uint16_t *version; return Version("GARVELIX_VERSION", &version); }
const uint16_t *appGetBaseVersion(void) { static uint16_t *version; return Version("GARVELIX_BASE_VERSION", &version); }

/* Writes UTF-16 text to standard error as UTF-8. */
void appLog(const uint16_t *text)
{
	for (; text && *text; text++) {
		uint32_t c = *text;
		if (c >= 0xD800 && c < 0xDC00 && text[1] >= 0xDC00 && text[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++text - 0xDC00);
		if (c < 0x80)
			fputc(c, stderr);
		else if (c < 0x800)
			fprintf(stderr, "%c%c", 0xC0 | c >> 6, 0x80 | (c & 0x3F));
		else if (c < 0x10000)
			fprintf(stderr, "%c%c%c", 0xE0 | c >> 12, 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
		else
			fprintf(stderr, "%c%c%c%c", 0xF0 | c >> 18, 0x80 | (c >> 12 & 0x3F), 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
	}
	fputc('\n', stderr);
}
