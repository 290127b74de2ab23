/*
 * Stand-in for Windows' avifil32.dll (built as libavifil32.so, which Mono finds beside the
 * assembly for DllImport("avifil32.dll")): the AVIFile functions that VideoJoiner.Avi's avifil32 class
 * declares, working on real RIFF AVI files.
 *
 * Reading parses hdrl (avih, strl with strh and strf) and the idx1 index (or walks movi when
 * there is none). Frames come back as a BITMAPINFOHEADER followed by bottom-up rows, for
 * uncompressed (BI_RGB) video only: a compressed stream is refused at AVIStreamGetFrameOpen, as
 * Windows refuses one with no codec installed. Writing takes uncompressed video and PCM audio
 * streams and lays out the headers and idx1 when the file is released; AVIMakeCompressedStream
 * has no compressors to offer.
 *
 * Handles are small integers, passed pointer-sized as the managed side holds them (IntPtr), file
 * names arrive as UTF-16, and one lock serialises the calls (Avi's finalizer releases from another
 * thread).
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define AVIERR_OK		0u
#define AVIERR_BADFORMAT	0x80044066u
#define AVIERR_MEMORY		0x80044067u
#define AVIERR_FILEREAD		0x8004406Du
#define AVIERR_FILEWRITE	0x8004406Eu
#define AVIERR_FILEOPEN		0x8004406Fu
#define AVIERR_NOCOMPRESSOR	0x80044071u
#define AVIERR_NODATA		0x80044073u
#define AVIERR_BADHANDLE	0x80044076u
#define AVIERR_READONLY		0x8004407Bu
#define OF_WRITE		0x0001
#define OF_CREATE		0x1000
#define AVIIF_KEYFRAME		0x10
#define AVIF_HASINDEX		0x10
#define MOVI_START		2048	/* a written file's movi list starts here; headers go before it */
#define MAX_STREAMS		16

#define FCC(a, b, c, d) ((uint32_t)(a) | ((uint32_t)(b) << 8) | ((uint32_t)(c) << 16) | ((uint32_t)(d) << 24))

#pragma pack(push, 1)
typedef struct {	/* strh as stored in the file */
	uint32_t fccType, fccHandler, dwFlags;
	uint16_t wPriority, wLanguage;
	uint32_t dwInitialFrames, dwScale, dwRate, dwStart, dwLength, dwSuggestedBufferSize, dwQuality, dwSampleSize;
	int16_t left, top, right, bottom;
} STREAMHEADER;
typedef struct {	/* AVISTREAMINFOW */
	uint32_t fccType, fccHandler, dwFlags, dwCaps;
	uint16_t wPriority, wLanguage;
	uint32_t dwScale, dwRate, dwStart, dwLength, dwInitialFrames, dwSuggestedBufferSize, dwQuality, dwSampleSize;
	uint32_t left, top, right, bottom, dwEditCount, dwFormatChangeCount;
	uint16_t szName[64];
} AVISTREAMINFOW;
typedef struct {	/* AVIFILEINFOW */
	uint32_t dwMaxBytesPerSec, dwFlags, dwCaps, dwStreams, dwSuggestedBufferSize, dwWidth, dwHeight;
	uint32_t dwScale, dwRate, dwLength, dwEditCount;
	uint16_t szFileType[64];
} AVIFILEINFOW;
typedef struct {
	uint32_t biSize;
	int32_t biWidth, biHeight;
	uint16_t biPlanes, biBitCount;
	uint32_t biCompression, biSizeImage;
	int32_t biXPelsPerMeter, biYPelsPerMeter;
	uint32_t biClrUsed, biClrImportant;
} BITMAPINFOHEADER;
typedef struct {	/* the start of WAVEFORMATEX/PCMWAVEFORMAT */
	uint16_t wFormatTag, nChannels;
	uint32_t nSamplesPerSec, nAvgBytesPerSec;
	uint16_t nBlockAlign, wBitsPerSample;
} PCMWAVEFORMAT;
#pragma pack(pop)

typedef struct { uint32_t ckid, flags, offset, size; } ENTRY;	/* offset: of the chunk's data, in the file */

enum { T_FILE = 1, T_STREAM, T_GETFRAME };
struct file;
typedef struct stream {
	int type, refs, handle;
	struct file *file;
	int number;
	AVISTREAMINFOW info;
	void *format;
	int cbFormat;
	ENTRY *index;
	int count, capacity;
	uint32_t sampleSize;	/* bytes per sample, 0 for one chunk a sample (video) */
	uint32_t length;	/* samples */
} STREAM;
typedef struct file {
	int type, refs, handle;
	FILE *fp;
	int writing;
	uint32_t usPerFrame, flags;
	STREAM *streams[MAX_STREAMS];
	int nStreams;
	uint32_t end;		/* writing: where the next chunk goes */
	STREAM written;		/* writing: the index of every stream, in file order */
} AVIFILE;
typedef struct {
	int type, refs, handle;
	STREAM *stream;
	unsigned char *dib;	/* header + pixels, kept until the next GetFrame or the close */
	uint32_t imageSize;
} GETFRAME;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static void *handles[4096];

static int new_handle(void *object)
{
	for (int i = 1; i < 4096; i++)
		if (!handles[i]) {
			handles[i] = object;
			((int *)object)[2] = i;
			return i;
		}
	return 0;
}

static void *get(uintptr_t handle, int type)
{
	void *object = handle < 4096 ? handles[handle] : NULL;
	return object && (!type || *(int *)object == type) ? object : NULL;
}

static uint32_t rd32(const unsigned char *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }

static void add_entry(STREAM *s, uint32_t ckid, uint32_t flags, uint32_t offset, uint32_t size)
{
	if (s->count == s->capacity) {
		s->capacity = s->capacity ? 2 * s->capacity : 256;
		s->index = realloc(s->index, s->capacity * sizeof(ENTRY));
	}
	s->index[s->count++] = (ENTRY){ ckid, flags, offset, size };
}

/* Stream number of a movi chunk id such as "01wb", or -1. */
static int chunk_stream(uint32_t ckid)
{
	int hi = (ckid & 0xff) - '0', lo = (ckid >> 8 & 0xff) - '0';
	return hi >= 0 && hi <= 9 && lo >= 0 && lo <= 9 ? hi * 10 + lo : -1;
}

static void free_file(AVIFILE *f)
{
	for (int i = 0; i < f->nStreams; i++) {
		free(f->streams[i]->format);
		free(f->streams[i]->index);
		free(f->streams[i]);
	}
	if (f->fp)
		fclose(f->fp);
	free(f->written.index);
	free(f);
}

/* Walks a movi list that has no idx1, descending into 'rec ' lists. */
static void scan_movi(AVIFILE *f, uint32_t pos, uint32_t end)
{
	unsigned char h[12];
	while (pos + 8 <= end && !fseek(f->fp, pos, SEEK_SET) && fread(h, 1, 12, f->fp) >= 8) {
		uint32_t id = rd32(h), size = rd32(h + 4);
		int n = chunk_stream(id);
		if (id == FCC('L', 'I', 'S', 'T')) {
			scan_movi(f, pos + 12, pos + 8 + size);
		} else if (n >= 0 && n < f->nStreams)
			add_entry(f->streams[n], id, AVIIF_KEYFRAME, pos + 8, size);
		pos += 8 + size + (size & 1);
	}
}

static int load(AVIFILE *f)
{
	unsigned char h[12];
	uint32_t movi = 0, moviEnd = 0, idx1 = 0, idx1Size = 0, riffEnd;
	if (fread(h, 1, 12, f->fp) != 12 || rd32(h) != FCC('R', 'I', 'F', 'F') || rd32(h + 8) != FCC('A', 'V', 'I', ' '))
		return 0;
	riffEnd = 8 + rd32(h + 4);
	/* Top-level chunks, with the hdrl list's own chunks read in line: avih, strl (strh, strf). */
	for (uint32_t pos = 12; pos + 8 <= riffEnd && !fseek(f->fp, pos, SEEK_SET) && fread(h, 1, 12, f->fp) >= 8;) {
		uint32_t id = rd32(h), size = rd32(h + 4), type = rd32(h + 8);
		if (id == FCC('L', 'I', 'S', 'T') && (type == FCC('h', 'd', 'r', 'l') || type == FCC('s', 't', 'r', 'l'))) {
			if (type == FCC('s', 't', 'r', 'l') && f->nStreams < MAX_STREAMS) {
				STREAM *s = calloc(1, sizeof(STREAM));
				s->type = T_STREAM;
				s->file = f;
				s->number = f->nStreams;
				f->streams[f->nStreams++] = s;
			}
			pos += 12;
			continue;
		}
		if (id == FCC('L', 'I', 'S', 'T') && type == FCC('m', 'o', 'v', 'i')) {
			movi = pos + 8;
			moviEnd = pos + 8 + size;
		} else if (id == FCC('i', 'd', 'x', '1')) {
			idx1 = pos + 8;
			idx1Size = size;
		} else if (id == FCC('a', 'v', 'i', 'h') || id == FCC('s', 't', 'r', 'h') || id == FCC('s', 't', 'r', 'f')) {
			unsigned char *data = malloc(size + 4);
			memset(data, 0, size + 4);
			if (fseek(f->fp, pos + 8, SEEK_SET) || fread(data, 1, size, f->fp) != size) {
				free(data);
				return 0;
			}
			STREAM *s = f->nStreams ? f->streams[f->nStreams - 1] : NULL;
			if (id == FCC('a', 'v', 'i', 'h')) {
				f->usPerFrame = rd32(data);
				f->flags = rd32(data + 12);
			} else if (s && id == FCC('s', 't', 'r', 'h')) {
				STREAMHEADER sh = { 0 };
				memcpy(&sh, data, size < sizeof sh ? size : sizeof sh);
				AVISTREAMINFOW *i = &s->info;
				i->fccType = sh.fccType;
				i->fccHandler = sh.fccHandler;
				i->dwFlags = sh.dwFlags;
				i->wPriority = sh.wPriority;
				i->wLanguage = sh.wLanguage;
				i->dwInitialFrames = sh.dwInitialFrames;
				i->dwScale = sh.dwScale;
				i->dwRate = sh.dwRate;
				i->dwStart = sh.dwStart;
				i->dwLength = sh.dwLength;
				i->dwSuggestedBufferSize = sh.dwSuggestedBufferSize;
				i->dwQuality = sh.dwQuality;
				i->dwSampleSize = sh.dwSampleSize;
				i->left = sh.left;
				i->top = sh.top;
				i->right = sh.right;
				i->bottom = sh.bottom;
			} else if (s && id == FCC('s', 't', 'r', 'f') && !s->format) {
				s->format = data;
				s->cbFormat = size;
				data = NULL;
			}
			free(data);
		}
		pos += 8 + size + (size & 1);
	}
	if (!movi)
		return 0;
	if (idx1) {
		unsigned char *e = malloc(idx1Size + 16);
		uint32_t base = movi;	/* offsets count from the 'movi' tag, or else from the file start */
		if (fseek(f->fp, idx1, SEEK_SET) || fread(e, 1, idx1Size, f->fp) != idx1Size) {
			free(e);
			return 0;
		}
		if (idx1Size >= 16 && rd32(e + 8) >= movi)
			base = 0;
		for (uint32_t i = 0; i + 16 <= idx1Size; i += 16) {
			int n = chunk_stream(rd32(e + i));
			if (n >= 0 && n < f->nStreams)
				add_entry(f->streams[n], rd32(e + i), rd32(e + i + 4), base + rd32(e + i + 8) + 8, rd32(e + i + 12));
		}
		free(e);
	} else
		scan_movi(f, movi + 4, moviEnd);
	for (int n = 0; n < f->nStreams; n++) {
		STREAM *s = f->streams[n];
		if (!s->format)
			return 0;
		if (s->info.fccType == FCC('a', 'u', 'd', 's')) {
			/* An audio sample is one block of all channels; the length follows the data. */
			uint64_t bytes = 0;
			s->sampleSize = s->cbFormat >= 14 ? ((PCMWAVEFORMAT *)s->format)->nBlockAlign : 0;
			if (!s->sampleSize)
				s->sampleSize = s->info.dwSampleSize ? s->info.dwSampleSize : 1;
			for (int i = 0; i < s->count; i++)
				bytes += s->index[i].size;
			s->length = s->count ? (uint32_t)(bytes / s->sampleSize) : s->info.dwLength;
		} else
			s->length = s->count ? (uint32_t)s->count : s->info.dwLength;
		s->info.dwLength = s->length;
	}
	return 1;
}

/* Converts a UTF-16 name to UTF-8. */
static char *utf8(const uint16_t *w)
{
	size_t n = 0;
	while (w[n])
		n++;
	char *s = malloc(3 * n + 1), *p = s;
	for (size_t i = 0; i < n; i++) {
		uint32_t c = w[i];
		if (c < 0x80) {
			*p++ = c;
			continue;
		}
		if (c < 0x800)
			*p++ = 0xc0 | c >> 6;
		else {
			if (c >= 0xd800 && c < 0xdc00 && i + 1 < n) {
				c = 0x10000 + ((c - 0xd800) << 10) + (w[++i] - 0xdc00);
				*p++ = 0xf0 | c >> 18;
				*p++ = 0x80 | (c >> 12 & 0x3f);
			} else
				*p++ = 0xe0 | c >> 12;
			*p++ = 0x80 | (c >> 6 & 0x3f);
		}
		*p++ = 0x80 | (c & 0x3f);
	}
	*p = 0;
	return s;
}

static void put32(FILE *fp, uint32_t v)
{
	unsigned char b[4] = { v, v >> 8, v >> 16, v >> 24 };
	fwrite(b, 1, 4, fp);
}

static void put_chunk(FILE *fp, uint32_t id, const void *data, uint32_t size)
{
	put32(fp, id);
	put32(fp, size);
	fwrite(data, 1, size, fp);
	if (size & 1)
		fputc(0, fp);
}

/* Lays out RIFF, hdrl (avih, a strl a stream) and JUNK before the movi list, then idx1. */
static void finish(AVIFILE *f)
{
	FILE *fp = f->fp;
	uint32_t entries = 0, maxSize = 0, width = 0, height = 0, frames = 0, usPerFrame = 0;
	double seconds = 0;
	for (int n = 0; n < f->nStreams; n++) {
		STREAM *s = f->streams[n];
		entries += s->count;
		for (int i = 0; i < s->count; i++)
			if (s->index[i].size > maxSize)
				maxSize = s->index[i].size;
		if (s->info.dwRate && s->length * (double)s->info.dwScale / s->info.dwRate > seconds)
			seconds = s->length * (double)s->info.dwScale / s->info.dwRate;
		if (s->info.fccType == FCC('v', 'i', 'd', 's') && !width) {
			width = s->info.right - s->info.left;
			height = s->info.bottom - s->info.top;
			frames = s->length;
			usPerFrame = s->info.dwRate ? (uint32_t)(1e6 * s->info.dwScale / s->info.dwRate + 0.5) : 0;
		}
	}
	/* idx1 after the movi data, offsets from the 'movi' tag */
	fseek(fp, f->end, SEEK_SET);
	put32(fp, FCC('i', 'd', 'x', '1'));
	put32(fp, entries * 16);
	for (int i = 0; i < f->written.count; i++) {
		ENTRY *e = &f->written.index[i];
		put32(fp, e->ckid);
		put32(fp, e->flags);
		put32(fp, e->offset - 8 - (MOVI_START + 8));
		put32(fp, e->size);
	}
	uint32_t fileEnd = (uint32_t)ftell(fp);
	fseek(fp, 0, SEEK_SET);
	put32(fp, FCC('R', 'I', 'F', 'F'));
	put32(fp, fileEnd - 8);
	put32(fp, FCC('A', 'V', 'I', ' '));
	put32(fp, FCC('L', 'I', 'S', 'T'));
	long hdrlSize = ftell(fp);
	put32(fp, 0);
	put32(fp, FCC('h', 'd', 'r', 'l'));
	uint32_t avih[14] = { usPerFrame, seconds > 0 ? (uint32_t)(f->end / seconds) : 0, 0, AVIF_HASINDEX, frames, 0,
		(uint32_t)f->nStreams, maxSize, width, height };
	put_chunk(fp, FCC('a', 'v', 'i', 'h'), avih, sizeof avih);
	for (int n = 0; n < f->nStreams; n++) {
		STREAM *s = f->streams[n];
		AVISTREAMINFOW *i = &s->info;
		STREAMHEADER sh = { i->fccType, i->fccHandler, i->dwFlags, i->wPriority, i->wLanguage, i->dwInitialFrames,
			i->dwScale, i->dwRate, i->dwStart, s->length, maxSize, i->dwQuality, s->sampleSize,
			i->left, i->top, i->right, i->bottom };
		put32(fp, FCC('L', 'I', 'S', 'T'));
		put32(fp, 4 + 8 + sizeof sh + 8 + s->cbFormat + (s->cbFormat & 1));
		put32(fp, FCC('s', 't', 'r', 'l'));
		put_chunk(fp, FCC('s', 't', 'r', 'h'), &sh, sizeof sh);
		put_chunk(fp, FCC('s', 't', 'r', 'f'), s->format, s->cbFormat);
	}
	uint32_t hdrlEnd = (uint32_t)ftell(fp);
	put32(fp, FCC('J', 'U', 'N', 'K'));
	put32(fp, MOVI_START - hdrlEnd - 8);
	fseek(fp, hdrlSize, SEEK_SET);
	put32(fp, hdrlEnd - hdrlSize - 4);
	fseek(fp, MOVI_START, SEEK_SET);
	put32(fp, FCC('L', 'I', 'S', 'T'));
	put32(fp, f->end - MOVI_START - 8);
	put32(fp, FCC('m', 'o', 'v', 'i'));
}

static uint32_t release(void *object)
{
	int *o = object;
	if (!o || --o[1] > 0)
		return o ? o[1] : 0;
	handles[o[2]] = NULL;
	o[2] = 0;
	if (o[0] == T_GETFRAME) {
		GETFRAME *g = object;
		STREAM *s = g->stream;
		free(g->dib);
		free(g);
		release(s);
	} else if (o[0] == T_STREAM) {
		release(((STREAM *)object)->file);
	} else {
		AVIFILE *f = object;
		if (f->writing)
			finish(f);
		free_file(f);
	}
	return 0;
}

/* A stream's handle, made when it is first handed out; it holds the file. */
static uint32_t add_ref(STREAM *s)
{
	if (!s->refs++) {
		s->file->refs++;
		new_handle(s);
	}
	return s->handle;
}

void AVIFileInit(void) {}
void AVIFileExit(void) {}

uint32_t AVIFileOpenW(uintptr_t *ppfile, const uint16_t *szFile, int uMode, void *lpHandler)
{
	char *name = utf8(szFile);
	AVIFILE *f = calloc(1, sizeof(AVIFILE));
	uint32_t result = AVIERR_OK;
	f->type = T_FILE;
	f->refs = 1;
	f->writing = (uMode & (OF_WRITE | OF_CREATE)) != 0;
	f->fp = fopen(name, f->writing ? "w+b" : "rb");
	free(name);
	*ppfile = 0;
	if (!f->fp)
		result = AVIERR_FILEOPEN;
	else if (f->writing)
		f->end = MOVI_START + 12;
	else if (!load(f))
		result = AVIERR_BADFORMAT;
	pthread_mutex_lock(&lock);
	if (!result && !(*ppfile = new_handle(f)))
		result = AVIERR_MEMORY;
	pthread_mutex_unlock(&lock);
	if (result)
		free_file(f);
	return result;
}

uint32_t AVIFileRelease(uintptr_t pfile)
{
	pthread_mutex_lock(&lock);
	uint32_t refs = release(get(pfile, T_FILE));
	pthread_mutex_unlock(&lock);
	return refs;
}

uint32_t AVIFileInfoW(uintptr_t pfile, AVIFILEINFOW *pfi, int lSize)
{
	AVIFILEINFOW fi = { 0 };
	pthread_mutex_lock(&lock);
	AVIFILE *f = get(pfile, T_FILE);
	if (f) {
		/* File time is in frames of avih's period; its length covers the longest stream. */
		double seconds = 0;
		fi.dwStreams = f->nStreams;
		fi.dwFlags = f->flags;
		fi.dwRate = 1000000;
		fi.dwScale = f->usPerFrame ? f->usPerFrame : 1;
		for (int n = 0; n < f->nStreams; n++) {
			AVISTREAMINFOW *i = &f->streams[n]->info;
			if (i->dwRate && i->dwLength * (double)i->dwScale / i->dwRate > seconds)
				seconds = i->dwLength * (double)i->dwScale / i->dwRate;
			if (i->fccType == FCC('v', 'i', 'd', 's') && !fi.dwWidth) {
				fi.dwWidth = i->right - i->left;
				fi.dwHeight = i->bottom - i->top;
			}
			if (i->dwSuggestedBufferSize > fi.dwSuggestedBufferSize)
				fi.dwSuggestedBufferSize = i->dwSuggestedBufferSize;
		}
		fi.dwLength = (uint32_t)(seconds * fi.dwRate / fi.dwScale + 0.5);
		memcpy(fi.szFileType, u"AVI", 8);
	}
	pthread_mutex_unlock(&lock);
	memcpy(pfi, &fi, lSize < (int)sizeof fi ? lSize : (int)sizeof fi);
	return f ? AVIERR_OK : AVIERR_BADHANDLE;
}

uint32_t AVIFileGetStream(uintptr_t pfile, uintptr_t *ppavi, uint32_t fccType, int lParam)
{
	uint32_t result = AVIERR_NODATA;
	*ppavi = 0;
	pthread_mutex_lock(&lock);
	AVIFILE *f = get(pfile, T_FILE);
	for (int n = 0; f && n < f->nStreams; n++)
		if (f->streams[n]->info.fccType == fccType && !lParam--) {
			*ppavi = add_ref(f->streams[n]);
			result = AVIERR_OK;
			break;
		}
	pthread_mutex_unlock(&lock);
	return f ? result : AVIERR_BADHANDLE;
}

uint32_t AVIFileCreateStreamW(uintptr_t pfile, uintptr_t *ppavi, const AVISTREAMINFOW *psi)
{
	uint32_t result = AVIERR_OK;
	pthread_mutex_lock(&lock);
	AVIFILE *f = get(pfile, T_FILE);
	if (!f)
		result = AVIERR_BADHANDLE;
	else if (!f->writing)
		result = AVIERR_READONLY;
	else if (f->nStreams == MAX_STREAMS)
		result = AVIERR_MEMORY;
	else {
		STREAM *s = calloc(1, sizeof(STREAM));
		s->type = T_STREAM;
		s->file = f;
		s->number = f->nStreams;
		s->info = *psi;
		s->info.dwLength = 0;
		s->sampleSize = psi->dwSampleSize;
		f->streams[f->nStreams++] = s;
		*ppavi = add_ref(s);
	}
	pthread_mutex_unlock(&lock);
	return result;
}

uint32_t AVIStreamInfoW(uintptr_t pavi, AVISTREAMINFOW *psi, int lSize)
{
	pthread_mutex_lock(&lock);
	STREAM *s = get(pavi, T_STREAM);
	AVISTREAMINFOW si = { 0 };
	if (s)
		si = s->info;
	pthread_mutex_unlock(&lock);
	memcpy(psi, &si, lSize < (int)sizeof si ? lSize : (int)sizeof si);
	return s ? AVIERR_OK : AVIERR_BADHANDLE;
}

uint32_t AVIStreamReadFormat(uintptr_t pavi, int lPos, void *lpFormat, int *lpcbFormat)
{
	pthread_mutex_lock(&lock);
	STREAM *s = get(pavi, T_STREAM);
	if (s) {
		if (lpFormat)
			memcpy(lpFormat, s->format, *lpcbFormat < s->cbFormat ? *lpcbFormat : s->cbFormat);
		*lpcbFormat = s->cbFormat;
	}
	pthread_mutex_unlock(&lock);
	return s ? AVIERR_OK : AVIERR_BADHANDLE;
}

uint32_t AVIStreamSetFormat(uintptr_t pavi, int lPos, const void *lpFormat, int cbFormat)
{
	uint32_t result = AVIERR_OK;
	pthread_mutex_lock(&lock);
	STREAM *s = get(pavi, T_STREAM);
	if (!s)
		result = AVIERR_BADHANDLE;
	else if (!s->file->writing)
		result = AVIERR_READONLY;
	else {
		free(s->format);
		s->format = malloc(cbFormat);
		memcpy(s->format, lpFormat, cbFormat);
		s->cbFormat = cbFormat;
		/* Audio is written and counted in blocks of all channels. */
		if (s->info.fccType == FCC('a', 'u', 'd', 's') && cbFormat >= 14)
			s->sampleSize = ((const PCMWAVEFORMAT *)lpFormat)->nBlockAlign;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

int AVIStreamStart(uintptr_t pavi)
{
	pthread_mutex_lock(&lock);
	STREAM *s = get(pavi, T_STREAM);
	int start = s ? (int)s->info.dwStart : -1;
	pthread_mutex_unlock(&lock);
	return start;
}

int AVIStreamLength(uintptr_t pavi)
{
	pthread_mutex_lock(&lock);
	STREAM *s = get(pavi, T_STREAM);
	int length = s ? (int)s->length : -1;
	pthread_mutex_unlock(&lock);
	return length;
}

/* Reads whole audio samples (blocks of all channels) from lStart, across chunks; video is read through
 * AVIStreamGetFrame. */
uint32_t AVIStreamRead(uintptr_t pavi, int lStart, int lSamples, void *lpBuffer, int cbBuffer, int *plBytes, int *plSamples)
{
	uint32_t result = AVIERR_OK;
	int bytes = 0, samples = 0;
	pthread_mutex_lock(&lock);
	STREAM *s = get(pavi, T_STREAM);
	if (!s)
		result = AVIERR_BADHANDLE;
	else if (lStart >= 0 && lSamples > 0) {
		uint64_t from = (uint64_t)lStart * s->sampleSize, at = 0;
		uint64_t want = (uint64_t)lSamples * s->sampleSize;
		if (want > (uint64_t)cbBuffer)
			want = cbBuffer / s->sampleSize * s->sampleSize;
		for (int i = 0; i < s->count && bytes < (int64_t)want && !result; at += s->index[i++].size) {
			ENTRY *e = &s->index[i];
			if (from + bytes >= at + e->size)
				continue;
			uint64_t skip = from + bytes - at, n = e->size - skip;
			if (n > want - bytes)
				n = want - bytes;
			if (fseek(s->file->fp, e->offset + skip, SEEK_SET)
					|| fread((char *)lpBuffer + bytes, 1, n, s->file->fp) != n)
				result = AVIERR_FILEREAD;
			bytes += n;
		}
		samples = bytes / s->sampleSize;
	}
	pthread_mutex_unlock(&lock);
	if (plBytes)
		*plBytes = bytes;
	if (plSamples)
		*plSamples = samples;
	return result;
}

/* Appends one chunk at the end of movi; lStart is taken to be the stream's end. */
uint32_t AVIStreamWrite(uintptr_t pavi, int lStart, int lSamples, const void *lpBuffer, int cbBuffer, int dwFlags,
	int *plSampWritten, int *plBytesWritten)
{
	uint32_t result = AVIERR_OK;
	pthread_mutex_lock(&lock);
	STREAM *s = get(pavi, T_STREAM);
	if (!s)
		result = AVIERR_BADHANDLE;
	else if (!s->file->writing)
		result = AVIERR_READONLY;
	else {
		AVIFILE *f = s->file;
		int audio = s->info.fccType == FCC('a', 'u', 'd', 's');
		uint32_t ckid = ('0' + s->number / 10) | ('0' + s->number % 10) << 8
			| (audio ? FCC(0, 0, 'w', 'b') : FCC(0, 0, 'd', 'b'));
		fseek(f->fp, f->end, SEEK_SET);
		put_chunk(f->fp, ckid, lpBuffer, cbBuffer);
		if (ferror(f->fp))
			result = AVIERR_FILEWRITE;
		else {
			add_entry(s, ckid, AVIIF_KEYFRAME, f->end + 8, cbBuffer);
			add_entry(&f->written, ckid, AVIIF_KEYFRAME, f->end + 8, cbBuffer);
			f->end += 8 + cbBuffer + (cbBuffer & 1);
			s->length += lSamples;
			s->info.dwLength = s->length;
		}
	}
	pthread_mutex_unlock(&lock);
	if (plSampWritten)
		*plSampWritten = result ? 0 : lSamples;
	if (plBytesWritten)
		*plBytesWritten = result ? 0 : cbBuffer;
	return result;
}

/* Only uncompressed frames at the stream's own depth can be given. */
uintptr_t AVIStreamGetFrameOpen(uintptr_t pavi, const BITMAPINFOHEADER *lpbiWanted)
{
	uint32_t handle = 0;
	pthread_mutex_lock(&lock);
	STREAM *s = get(pavi, T_STREAM);
	BITMAPINFOHEADER *bi = s ? s->format : NULL;
	if (bi && s->info.fccType == FCC('v', 'i', 'd', 's') && s->cbFormat >= (int)sizeof *bi && bi->biCompression == 0
			&& (bi->biBitCount == 16 || bi->biBitCount == 24 || bi->biBitCount == 32)
			&& lpbiWanted->biCompression == 0 && lpbiWanted->biBitCount == bi->biBitCount) {
		GETFRAME *g = calloc(1, sizeof(GETFRAME));
		int height = bi->biHeight < 0 ? -bi->biHeight : bi->biHeight;
		g->type = T_GETFRAME;
		g->refs = 1;
		g->stream = s;
		g->imageSize = (uint32_t)((bi->biWidth * bi->biBitCount + 31) / 32 * 4) * height;
		g->dib = calloc(1, sizeof *bi + g->imageSize);
		*(BITMAPINFOHEADER *)g->dib = *bi;
		((BITMAPINFOHEADER *)g->dib)->biSize = sizeof *bi;
		((BITMAPINFOHEADER *)g->dib)->biSizeImage = g->imageSize;
		add_ref(s);
		if (!(handle = new_handle(g)))
			release(g);
	}
	pthread_mutex_unlock(&lock);
	return handle;
}

/* Reads frame lPos anew on every call; an empty chunk repeats the frame before it. */
void *AVIStreamGetFrame(uintptr_t pgf, int lPos)
{
	void *dib = NULL;
	pthread_mutex_lock(&lock);
	GETFRAME *g = get(pgf, T_GETFRAME);
	STREAM *s = g ? g->stream : NULL;
	if (s && lPos >= 0 && lPos < s->count) {
		while (lPos > 0 && !s->index[lPos].size)
			lPos--;
		ENTRY *e = &s->index[lPos];
		uint32_t n = e->size < g->imageSize ? e->size : g->imageSize;
		unsigned char *pixels = g->dib + sizeof(BITMAPINFOHEADER);
		memset(pixels + n, 0, g->imageSize - n);
		if (!fseek(s->file->fp, e->offset, SEEK_SET) && fread(pixels, 1, n, s->file->fp) == n)
			dib = g->dib;
	}
	pthread_mutex_unlock(&lock);
	return dib;
}

/* Every kind of handle comes apart the same way, so these two release whatever they are given. */
uint32_t AVIStreamGetFrameClose(uintptr_t pgf)
{
	pthread_mutex_lock(&lock);
	uint32_t refs = release(get(pgf, 0));
	pthread_mutex_unlock(&lock);
	return refs;
}

uint32_t AVIStreamRelease(uintptr_t pavi)
{
	pthread_mutex_lock(&lock);
	uint32_t refs = release(get(pavi, 0));
	pthread_mutex_unlock(&lock);
	return refs;
}

uint32_t AVIMakeCompressedStream(uintptr_t *ppsCompressed, uintptr_t psSource, const void *lpOptions, const void *pclsidHandler)
{
	*ppsCompressed = 0;
	return AVIERR_NOCOMPRESSOR;
}
