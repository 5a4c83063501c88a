/*
 * Stand-in for the native WSQ imaging library libWSQ_library.so, which cannot be had here.
 * It holds only the members that the program calls, with the signatures that
 * WSQImageLibraryNativeMethodsMono32 imports (Cdecl, 32-bit int, strings as C strings).
 *
 * - Bitmaps: under Mono an HBITMAP is a libgdiplus GpBitmap*; the ones made here are 32-bit ARGB.
 * - Image files other than WSQ are read and written by ImageMagick's MagickWand.
 * - WSQ: this is no WSQ codec. Its WSQ is a plain container: the tag "SWSQ", width, height and
 *   ppi as 32-bit little-endian numbers, the comment with its terminating zero, then the 8-bit
 *   raster row by row. The bitrate is ignored. It reads only what it writes: a file from a real
 *   WSQ encoder is refused like any unreadable file.
 * - Licence: UnlockWSQLibrary is the library's licence check. The stand-in makes no key and
 *   accepts no code: it always refuses.
 */
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <wand/MagickWand.h>

/* libgdiplus ships no headers. */
typedef struct { int X, Y, Width, Height; } GpRect;
typedef struct {
	unsigned int Width, Height;
	int Stride, PixelFormat;
	unsigned char *Scan0;
	uintptr_t Reserved;
	char libgdiplus_fields[256]; /* libgdiplus writes fields of its own past the documented six */
} BitmapData;
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
int GdipBitmapLockBits(void *bitmap, const GpRect *rect, unsigned int flags, int format, BitmapData *data);
int GdipBitmapUnlockBits(void *bitmap, BitmapData *data);
int GdipGetImageWidth(void *image, unsigned int *width);
int GdipGetImageHeight(void *image, unsigned int *height);
int GdipGetImageHorizontalResolution(void *image, float *resolution);
int GdipDisposeImage(void *image);

#define PixelFormat32bppARGB 0x26200A
#define ImageLockModeRead 1
#define ImageLockModeWrite 2

#define WSQ_HEADER 16
static const char wsq_tag[4] = { 'S', 'W', 'S', 'Q' };

/* Buffers handed out through out-pointers stay the library's until the next call. */
static unsigned char *encoded;
static unsigned char *decoded;
static char *decoded_comment;
static char serial_number[20];

/*==============================================================================*/

/* A new bitmap holding pixels (B, G, R, A bytes, row by row), or NULL. */
static void *bitmap_from_bgra(int width, int height, const unsigned char *pixels)
{
	GpRect rect = { 0, 0, width, height };
	BitmapData data;
	void *bitmap = NULL;
	int y;

	if (width <= 0 || height <= 0
		|| GdipCreateBitmapFromScan0(width, height, 0, PixelFormat32bppARGB, NULL, &bitmap) != 0)
		return NULL;
	memset(&data, 0, sizeof data);
	if (GdipBitmapLockBits(bitmap, &rect, ImageLockModeWrite, PixelFormat32bppARGB, &data) != 0) {
		GdipDisposeImage(bitmap);
		return NULL;
	}
	for (y = 0; y < height; y++)
		memcpy(data.Scan0 + (size_t)y * data.Stride, pixels + (size_t)y * width * 4, (size_t)width * 4);
	GdipBitmapUnlockBits(bitmap, &data);
	return bitmap;
}

/* The bitmap's pixels as B, G, R, A bytes row by row (the caller frees them), or NULL. */
static unsigned char *bgra_from_bitmap(void *bitmap, int *width, int *height)
{
	unsigned int w = 0, h = 0, y;
	GpRect rect;
	BitmapData data;
	unsigned char *pixels;

	if (GdipGetImageWidth(bitmap, &w) != 0 || GdipGetImageHeight(bitmap, &h) != 0 || w == 0 || h == 0)
		return NULL;
	rect.X = rect.Y = 0;
	rect.Width = (int)w;
	rect.Height = (int)h;
	memset(&data, 0, sizeof data);
	pixels = malloc((size_t)w * h * 4);
	if (pixels == NULL || GdipBitmapLockBits(bitmap, &rect, ImageLockModeRead, PixelFormat32bppARGB, &data) != 0) {
		free(pixels);
		return NULL;
	}
	for (y = 0; y < h; y++)
		memcpy(pixels + (size_t)y * w * 4, data.Scan0 + (size_t)y * data.Stride, (size_t)w * 4);
	GdipBitmapUnlockBits(bitmap, &data);
	*width = (int)w;
	*height = (int)h;
	return pixels;
}

/*==============================================================================*/

static uint32_t get32(const unsigned char *p)
{
	return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24;
}

static void put32(unsigned char *p, uint32_t v)
{
	p[0] = v & 0xFF;
	p[1] = v >> 8 & 0xFF;
	p[2] = v >> 16 & 0xFF;
	p[3] = v >> 24;
}

/* Reads the container: 0 with the fields pointing into in, or -1 when in is not one. */
static int wsq_parse(const unsigned char *in, int length, int *width, int *height, int *ppi,
	const char **comment, const unsigned char **raster)
{
	const unsigned char *end;
	uint32_t w, h;

	if (in == NULL || length <= WSQ_HEADER || memcmp(in, wsq_tag, sizeof wsq_tag) != 0)
		return -1;
	w = get32(in + 4);
	h = get32(in + 8);
	end = memchr(in + WSQ_HEADER, 0, length - WSQ_HEADER);
	if (end == NULL || w > INT_MAX || h > INT_MAX || (uint64_t)w * h > (uint64_t)(in + length - end - 1))
		return -1;
	*width = (int)w;
	*height = (int)h;
	*ppi = (int)get32(in + 12);
	*comment = (const char *)in + WSQ_HEADER;
	*raster = end + 1;
	return 0;
}

/* Builds the container (the caller frees it), or returns NULL. */
static unsigned char *wsq_build(const unsigned char *raster, int width, int height, int ppi,
	const char *comment, int *length)
{
	size_t comment_size = strlen(comment) + 1, raster_size = (size_t)width * height;
	unsigned char *out;

	if (WSQ_HEADER + comment_size + raster_size > INT_MAX || (out = malloc(WSQ_HEADER + comment_size + raster_size)) == NULL)
		return NULL;
	memcpy(out, wsq_tag, sizeof wsq_tag);
	put32(out + 4, (uint32_t)width);
	put32(out + 8, (uint32_t)height);
	put32(out + 12, (uint32_t)ppi);
	memcpy(out + WSQ_HEADER, comment, comment_size);
	memcpy(out + WSQ_HEADER + comment_size, raster, raster_size);
	*length = (int)(WSQ_HEADER + comment_size + raster_size);
	return out;
}

/*==============================================================================*/

int WSQ_encode_stream(const unsigned char *raster, int width, int height, double bitrate, int ppi,
	const char *comment, unsigned char **out, int *out_length)
{
	(void)bitrate;
	free(encoded);
	*out = encoded = NULL;
	*out_length = 0;
	if (raster == NULL || width <= 0 || height <= 0)
		return -1;
	encoded = wsq_build(raster, width, height, ppi, comment != NULL ? comment : "", out_length);
	*out = encoded;
	return encoded != NULL ? 0 : -1;
}

int WSQ_decode_stream(const unsigned char *in, int length, unsigned char **raster, int *width,
	int *height, int *ppi, char **comment)
{
	const unsigned char *in_raster;
	const char *in_comment;
	int w, h, p;

	free(decoded);
	free(decoded_comment);
	*raster = decoded = NULL;
	*comment = decoded_comment = NULL;
	*width = *height = *ppi = 0;
	if (wsq_parse(in, length, &w, &h, &p, &in_comment, &in_raster) != 0)
		return -1;
	decoded = malloc((size_t)w * h + 1);
	decoded_comment = strdup(in_comment);
	if (decoded == NULL || decoded_comment == NULL)
		return -1;
	memcpy(decoded, in_raster, (size_t)w * h);
	*raster = decoded;
	*comment = decoded_comment;
	*width = w;
	*height = h;
	*ppi = p;
	return 0;
}

void *CreateBMPFromWSQByteArray(const unsigned char *in, int length)
{
	const unsigned char *raster;
	const char *comment;
	unsigned char *pixels;
	void *bitmap;
	int width, height, ppi;
	size_t i;

	if (wsq_parse(in, length, &width, &height, &ppi, &comment, &raster) != 0
		|| (pixels = malloc((size_t)width * height * 4 + 1)) == NULL)
		return NULL;
	for (i = 0; i < (size_t)width * height; i++) {
		pixels[i * 4] = pixels[i * 4 + 1] = pixels[i * 4 + 2] = raster[i];
		pixels[i * 4 + 3] = 0xFF;
	}
	bitmap = bitmap_from_bgra(width, height, pixels);
	free(pixels);
	return bitmap;
}

/*==============================================================================*/

static void magick_start(void)
{
	static int started;

	if (!started)
		MagickWandGenesis();
	started = 1;
}

void *CreateBMPFromFile(const char *name)
{
	unsigned char *bytes, *pixels;
	void *bitmap = NULL;
	MagickWand *wand;
	size_t width, height;
	long length;
	FILE *file = fopen(name, "rb");

	if (file == NULL)
		return NULL;
	fseek(file, 0, SEEK_END);
	length = ftell(file);
	rewind(file);
	bytes = length > 0 && length <= INT_MAX ? malloc(length) : NULL;
	if (bytes != NULL && fread(bytes, 1, length, file) == (size_t)length && length > 4 && memcmp(bytes, wsq_tag, sizeof wsq_tag) == 0)
		bitmap = CreateBMPFromWSQByteArray(bytes, (int)length);
	fclose(file);
	free(bytes);
	if (bitmap != NULL)
		return bitmap;

	magick_start();
	wand = NewMagickWand();
	if (MagickReadImage(wand, name) == MagickTrue) {
		MagickSetFirstIterator(wand);
		width = MagickGetImageWidth(wand);
		height = MagickGetImageHeight(wand);
		pixels = width <= INT_MAX && height <= INT_MAX ? malloc(width * height * 4 + 1) : NULL;
		if (pixels != NULL && MagickExportImagePixels(wand, 0, 0, width, height, "BGRA", CharPixel, pixels) == MagickTrue)
			bitmap = bitmap_from_bgra((int)width, (int)height, pixels);
		free(pixels);
	}
	DestroyMagickWand(wand);
	return bitmap;
}

/* filetype is the Save dialog's FilterIndex: 1 WSQ (gray levels), then MagickWand's formats. */
int SaveBMPToFile(void *hbitmap, const char *name, int filetype)
{
	static const char *formats[] = { "BMP", "TIFF", "PNG", "JPEG", "TGA", "SGI", "JP2", "J2K" };
	unsigned char *pixels, *gray, *out;
	char *path;
	MagickWand *wand;
	float dpi = 0;
	int width, height, length, i, result = -1;
	FILE *file;

	if (filetype < 1 || filetype > 9 || (pixels = bgra_from_bitmap(hbitmap, &width, &height)) == NULL)
		return -1;
	if (filetype == 1) {
		gray = malloc((size_t)width * height);
		for (i = 0; gray != NULL && i < width * height; i++)
			gray[i] = (299 * pixels[i * 4 + 2] + 587 * pixels[i * 4 + 1] + 114 * pixels[i * 4] + 500) / 1000;
		GdipGetImageHorizontalResolution(hbitmap, &dpi);
		out = gray != NULL ? wsq_build(gray, width, height, (int)(dpi + 0.5f), "", &length) : NULL;
		if (out != NULL && (file = fopen(name, "wb")) != NULL) {
			result = fwrite(out, 1, length, file) == (size_t)length ? 0 : -1;
			if (fclose(file) != 0)
				result = -1;
		}
		free(out);
		free(gray);
	} else if ((path = malloc(strlen(name) + 6)) != NULL) {
		/* The format goes in front of the path, or MagickWand would follow the name's extension. */
		sprintf(path, "%s:%s", formats[filetype - 2], name);
		magick_start();
		wand = NewMagickWand();
		if (MagickConstituteImage(wand, width, height, "BGRA", CharPixel, pixels) == MagickTrue
			&& MagickWriteImage(wand, path) == MagickTrue)
			result = 0;
		DestroyMagickWand(wand);
		free(path);
	}
	free(pixels);
	return result;
}

/*==============================================================================*/

/* This device's serial number: a hash of the machine's id, or of its host name without one. */
char *GenerateSerialNumber(void)
{
	char id[256] = "";
	uint64_t hash = 14695981039346656037ULL;
	FILE *file = fopen("/etc/machine-id", "r");
	size_t i;

	if (file == NULL || fgets(id, sizeof id, file) == NULL)
		gethostname(id, sizeof id - 1);
	if (file != NULL)
		fclose(file);
	for (i = 0; id[i] != 0 && id[i] != '\n'; i++)
		hash = (hash ^ (unsigned char)id[i]) * 1099511628211ULL;
	sprintf(serial_number, "%04X-%04X-%04X-%04X", (unsigned)(hash >> 48), (unsigned)(hash >> 32 & 0xFFFF),
		(unsigned)(hash >> 16 & 0xFFFF), (unsigned)(hash & 0xFFFF));
	return serial_number;
}

/* The library's licence check: the stand-in makes no key and accepts no code. */
int UnlockWSQLibrary(const char *code)
{
	(void)code;
	return 0;
}
