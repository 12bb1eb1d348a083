/*
 * blockcode.c - replacement for the game's native "blockcode" library
 * ([DllImport("blockcode")] in src/BlockCode/Encoder.cs and Decoder.cs).
 * The original library is not here; this one was written from its callers
 * and uses its own format, so it does not read codes made by the original.
 *
 * Format
 * ------
 * A block code is a grid of (W+1) x (H+1) square blocks, each one a single
 * colour drawn as ppe x ppe pixels. The game uses W = 88, H = 27 (the
 * decoder's code_width x code_height), i.e. 89 x 28 blocks = 534 x 168 px at
 * 6 px per block. Rows are counted from the top:
 *
 *   column 0, all rows ........ black  } an "L" finder along the left
 *   row H, all columns ......... black  } and bottom edges
 *   row 0, columns 1..W ........ clock: column c is white when c is odd,
 *                                black when c is even (so it alternates
 *                                white, black, ... from the finder on)
 *   rows 1..H-1, columns 1..W .. data: W x (H-1) = 88 x 26 elements,
 *                                row-major, top-left first
 *
 * So code_height 27 = 1 clock row + 26 data rows, and the bottom finder row
 * is the 28th; code_width 88 = data columns, the finder column the 89th.
 * This is the grid the C# side counts in GetBlockCodeSize() (88 x 26).
 *
 * Each data element carries 4 bits, as one of 16 colours whose channels are
 * 0, 128 or 255 (any two differ by >= 127 in some channel, so per-channel
 * noise below 64 still classifies to the right colour). Black and white
 * (markers) and grey 128,128,128 (padding after the data) are not among the
 * 16. The first 3 elements are the header: the byte length as 12 bits, most
 * significant nibble first. Each source byte then takes 2 elements, high
 * nibble first. Encoded size = 3 + 2 * n, so the 88 x 26 grid (2288 slots,
 * of which GetTotalBlockDataSize() = 2285 follow the header) holds up to
 * 1142 bytes (2287 elements; the last slot stays padding). Lengths above
 * 4095 cannot be stored.
 *
 * Decoding reads a PNG (libpng), classifies pixels as black / white / other,
 * and looks in every pixel row for the clock: a black run of at least s,
 * then W-1 runs of exactly s pixels alternating white/black, then a run of
 * at least s of column W's colour. That gives the block size s (any integer
 * >= 1) and the position; the finder column and row are then checked at the
 * block centres, the data blocks are read as the mean colour of their inner
 * pixels mapped to the nearest palette colour, and the header length must
 * fit the grid. Candidates that fail are skipped and the search goes on.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <png.h>

typedef struct { uint8_t r, g, b, a; } Color32;

#define BC_HEADER	3	/* header elements (12-bit length) */
#define BC_MAX_LEN	4095	/* largest length the header holds */
#define BC_COLS		88	/* data columns when the width is free */

static const Color32 palette[16] = {
	{255,   0,   0, 255}, {  0, 255,   0, 255}, {  0,   0, 255, 255}, {255, 255,   0, 255},
	{  0, 255, 255, 255}, {255,   0, 255, 255}, {128,   0,   0, 255}, {  0, 128,   0, 255},
	{  0,   0, 128, 255}, {255, 128,   0, 255}, {  0, 128, 255, 255}, {128,   0, 255, 255},
	{255,   0, 128, 255}, {128, 255,   0, 255}, {  0, 255, 128, 255}, {255, 128, 255, 255},
};
static const Color32 black = {0, 0, 0, 255};
static const Color32 white = {255, 255, 255, 255};
static const Color32 grey = {128, 128, 128, 255};

/* ---------------------------------------------------------------- encoding */

uint32_t bcCalculateEncodedDataSize(uint32_t source_size)
{
	return BC_HEADER + 2 * source_size;
}

void bcEncodeData(const uint8_t *source, uint32_t source_size, Color32 *out_pixels)
{
	uint32_t len = source_size > BC_MAX_LEN ? BC_MAX_LEN : source_size;
	uint32_t i;

	out_pixels[0] = palette[(len >> 8) & 15];
	out_pixels[1] = palette[(len >> 4) & 15];
	out_pixels[2] = palette[len & 15];
	for (i = 0; i < source_size; i++) {
		out_pixels[BC_HEADER + 2 * i] = palette[source[i] >> 4];
		out_pixels[BC_HEADER + 2 * i + 1] = palette[source[i] & 15];
	}
}

/*
 * Image size in pixels for encoded_size elements: (cols + 1) x (rows + 2)
 * blocks of pixel_size px. A desired size of -1 is free; a given one fixes
 * the grid (desired / pixel_size blocks) and is returned as the size. Returns
 * 1 when the elements fit, 0 when they don't (width/height are set anyway).
 */
int bcCalculateImageDimensions(uint32_t encoded_size, uint32_t *width, uint32_t *height,
			       uint32_t pixel_size, int32_t desired_width, int32_t desired_height)
{
	int64_t p = pixel_size, cols, rows;

	*width = *height = 0;
	if (p == 0)
		return 0;
	cols = desired_width >= 0 ? desired_width / p - 1 : 0;
	rows = desired_height >= 0 ? desired_height / p - 2 : 0;
	if (desired_width < 0 && desired_height < 0)
		cols = BC_COLS;
	if (desired_width < 0 && rows > 0)
		cols = (encoded_size + rows - 1) / rows;
	if (desired_height < 0 && cols > 0)
		rows = (encoded_size + cols - 1) / cols;
	if (cols < 1)
		cols = 1;
	if (rows < 1)
		rows = 1;
	*width = desired_width >= 0 ? (uint32_t)desired_width : (uint32_t)((cols + 1) * p);
	*height = desired_height >= 0 ? (uint32_t)desired_height : (uint32_t)((rows + 2) * p);
	if (desired_width >= 0 && desired_width / p - 1 < 1)
		return 0;
	if (desired_height >= 0 && desired_height / p - 2 < 1)
		return 0;
	return encoded_size <= cols * rows && encoded_size <= BC_HEADER + 2 * BC_MAX_LEN;
}

/*
 * Draws the code into a width x height RGBA image, top row first. The grid is
 * (width/ppe) x (height/ppe) blocks; pixels past the last whole block are
 * white. Data slots past in_len are grey padding.
 */
void bcFormatPixels(const Color32 *in_pix, uint32_t in_len, uint32_t width, uint32_t height,
		    uint32_t ppe, Color32 *pixs)
{
	uint32_t bw, bh, bx, by, x, y, idx;
	Color32 c;

	for (idx = 0; idx < width * height; idx++)
		pixs[idx] = white;
	if (ppe == 0 || width / ppe < 2 || height / ppe < 3)
		return;
	bw = width / ppe;	/* 1 finder column + data columns */
	bh = height / ppe;	/* 1 clock row + data rows + 1 finder row */
	for (by = 0; by < bh; by++) {
		for (bx = 0; bx < bw; bx++) {
			if (bx == 0 || by == bh - 1)
				c = black;
			else if (by == 0)
				c = (bx & 1) ? white : black;
			else {
				idx = (by - 1) * (bw - 1) + (bx - 1);
				c = idx < in_len ? in_pix[idx] : grey;
			}
			for (y = by * ppe; y < (by + 1) * ppe; y++)
				for (x = bx * ppe; x < (bx + 1) * ppe; x++)
					pixs[y * width + x] = c;
		}
	}
}

/* ---------------------------------------------------------------- decoding */

enum { CL_OTHER, CL_BLACK, CL_WHITE };

typedef struct {
	const Color32 *px;
	int w, h;
	uint8_t *cls;	/* per pixel CL_* */
} Image;

typedef struct {
	int start, len, cls;
} Run;

static int classify(Color32 c)
{
	if (c.r < 64 && c.g < 64 && c.b < 64)
		return CL_BLACK;
	if (c.r > 191 && c.g > 191 && c.b > 191)
		return CL_WHITE;
	return CL_OTHER;
}

/* Class of block column bx in the clock row (column 0 is the finder). */
static int clock_class(int bx)
{
	return (bx & 1) ? CL_WHITE : CL_BLACK;
}

static int cls_at(const Image *im, int x, int y)
{
	return im->cls[(size_t)y * im->w + x];
}

/* Does pixel row y show the clock row of a code at x0 with block size s? */
static int clock_row_at(const Image *im, int x0, int y, int s, int cw)
{
	int bx;

	for (bx = 0; bx <= cw; bx++)
		if (cls_at(im, x0 + bx * s + s / 2, y) != clock_class(bx))
			return 0;
	return 1;
}

/* Mean colour of the inner pixels of a block mapped to the nearest palette index. */
static int read_block(const Image *im, int x0, int y0, int s)
{
	int m = s >= 3 ? 1 : 0, x, y, i, best = 0;
	long sr = 0, sg = 0, sb = 0, n = 0, d, bestd = -1;

	for (y = y0 + m; y < y0 + s - m; y++)
		for (x = x0 + m; x < x0 + s - m; x++) {
			Color32 c = im->px[(size_t)y * im->w + x];
			sr += c.r;
			sg += c.g;
			sb += c.b;
			n++;
		}
	sr /= n;
	sg /= n;
	sb /= n;
	for (i = 0; i < 16; i++) {
		long dr = sr - palette[i].r, dg = sg - palette[i].g, db = sb - palette[i].b;
		d = dr * dr + dg * dg + db * db;
		if (bestd < 0 || d < bestd) {
			bestd = d;
			best = i;
		}
	}
	return best;
}

/* Reads data element k of the code whose top-left corner is (x0, y0). */
static int read_element(const Image *im, int x0, int y0, int s, int cw, long k)
{
	return read_block(im, x0 + (int)(1 + k % cw) * s, y0 + (int)(1 + k / cw) * s, s);
}

/*
 * Checks the finder of a code at (x0, y0) with block size s and decodes it.
 * Returns the number of bytes written, or -1 if there is no valid code here.
 */
static long try_decode(const Image *im, int x0, int y0, int s, int cw, int ch,
		       uint8_t *out, uint32_t out_size)
{
	long slots = (long)cw * (ch - 1), len, i, n;
	int bx, by, e[BC_HEADER];

	if (x0 < 0 || y0 < 0 || x0 + (cw + 1) * s > im->w || y0 + (ch + 1) * s > im->h)
		return -1;
	for (by = 0; by <= ch; by++)
		if (cls_at(im, x0 + s / 2, y0 + by * s + s / 2) != CL_BLACK)
			return -1;
	for (bx = 0; bx <= cw; bx++)
		if (cls_at(im, x0 + bx * s + s / 2, y0 + ch * s + s / 2) != CL_BLACK)
			return -1;
	for (i = 0; i < BC_HEADER; i++)
		e[i] = read_element(im, x0, y0, s, cw, i);
	len = (e[0] << 8) | (e[1] << 4) | e[2];
	if (BC_HEADER + 2 * len > slots)
		return -1;
	n = len < (long)out_size ? len : (long)out_size;
	for (i = 0; i < n; i++)
		out[i] = (uint8_t)(read_element(im, x0, y0, s, cw, BC_HEADER + 2 * i) << 4 |
				   read_element(im, x0, y0, s, cw, BC_HEADER + 2 * i + 1));
	return n;
}

/* Splits pixel row y into runs of equal class; returns the number of runs. */
static int row_runs(const Image *im, int y, Run *runs)
{
	int x, n = 0;

	for (x = 0; x < im->w; x++) {
		int c = cls_at(im, x, y);
		if (n > 0 && runs[n - 1].cls == c) {
			runs[n - 1].len++;
		} else {
			runs[n].start = x;
			runs[n].len = 1;
			runs[n].cls = c;
			n++;
		}
	}
	return n;
}

/* Searches the whole image for a code of cw x ch blocks; returns bytes decoded or -1. */
static long search(const Image *im, int cw, int ch, uint8_t *out, uint32_t out_size)
{
	Run *runs = malloc(sizeof(Run) * (size_t)im->w);
	int y, i, k, n;
	long got = -1;

	if (!runs)
		return -1;
	for (y = 0; y < im->h && got < 0; y++) {
		n = row_runs(im, y, runs);
		/* run i is column 1 of the clock: white, preceded by the black finder */
		for (i = 1; i + cw - 1 < n && got < 0; i++) {
			int s = runs[i].len, x0, y0;

			if (runs[i].cls != CL_WHITE || runs[i - 1].cls != CL_BLACK || runs[i - 1].len < s)
				continue;
			for (k = 1; k < cw; k++) {
				const Run *r = &runs[i + k - 1];
				if (r->len != s || r->cls != clock_class(k))
					break;
			}
			if (k < cw || runs[i + cw - 1].cls != clock_class(cw) || runs[i + cw - 1].len < s)
				continue;
			x0 = runs[i].start - s;
			/* move up to the top pixel row of the clock */
			for (y0 = y; y0 > 0 && y - y0 < s - 1 && clock_row_at(im, x0, y0 - 1, s, cw); y0--)
				;
			got = try_decode(im, x0, y0, s, cw, ch, out, out_size);
		}
	}
	free(runs);
	return got;
}

uint32_t bcProcessImageFile(const uint8_t *image_file_data, uint32_t size, uint8_t *out_data,
			    uint32_t out_size, int32_t code_width, int32_t code_height)
{
	png_image png;
	Color32 *px = NULL;
	uint8_t *cls = NULL;
	Image im;
	size_t i, count;
	long got = -1;

	if (!image_file_data || size < 8 || code_width < 1 || code_height < 2)
		return 0;
	if (png_sig_cmp((png_const_bytep)image_file_data, 0, 8) != 0)
		return 0;
	memset(&png, 0, sizeof png);
	png.version = PNG_IMAGE_VERSION;
	if (!png_image_begin_read_from_memory(&png, image_file_data, size))
		return 0;
	png.format = PNG_FORMAT_RGBA;
	count = (size_t)png.width * png.height;
	if (png.width == 0 || png.height == 0 || png.width > 32768 || png.height > 32768 ||
	    !(px = malloc(count * sizeof(Color32))) || !(cls = malloc(count)) ||
	    !png_image_finish_read(&png, NULL, px, 0, NULL)) {
		png_image_free(&png);
		free(px);
		free(cls);
		return 0;
	}
	for (i = 0; i < count; i++)
		cls[i] = (uint8_t)classify(px[i]);
	im.px = px;
	im.w = (int)png.width;
	im.h = (int)png.height;
	im.cls = cls;
	if ((long)code_width * (code_height - 1) >= BC_HEADER)
		got = search(&im, code_width, code_height, out_data, out_size);
	free(px);
	free(cls);
	return got > 0 ? (uint32_t)got : 0;
}
