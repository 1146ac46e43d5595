/*
 * Stand-in for the one function that JobParser calls in the printer maker's FlashJetDroplet.dll,
 * a renderer that can't be had here. Built with gcc into libFlashJetDroplet.so beside JobParser.dll
 * (src/JobParser.csproj). It renders nothing: the thumbnail is a blank white placeholder TIFF
 * (uncompressed, 8-bit grey) with the job's proportions, read from the job file's document parameters.
 */
#include <stdio.h>
#include <stdint.h>
#include "JobFile.h"

static void put16(FILE *f, uint16_t v) { fputc(v & 0xFF, f); fputc(v >> 8, f); }
static void put32(FILE *f, uint32_t v) { put16(f, v & 0xFFFF); put16(f, v >> 16); }

static void entry(FILE *f, uint16_t tag, uint16_t type, uint32_t value)
{
    put16(f, tag);
    put16(f, type);
    put32(f, 1);
    if (type == 3) {
        put16(f, (uint16_t)value);
        put16(f, 0);
    } else {
        put32(f, value);
    }
}

/* Returns 0, or non-zero when the job file can't be read or the TIFF can't be written. */
int GenerateThumbnail_For_AGCT_3D_PRT(const char *src_prt_file, const char *dst_thumbnail_filename, int *thumbnail_width,
    int *ptr_height, int num_adjacent_sampling_px, void *progress_callback, int discard_extra_samples, int tiff_comp, int tiff_4gb)
{
    BppStartDocumentParam3D param;
    if (!read_job_doc_param(src_prt_file, &param))
        return 1;
    uint32_t width = (uint32_t)*thumbnail_width;
    double job_width = (double)param.Width / param.RipResolutionX, job_length = (double)param.Length / param.RipResolutionY;
    double proportional = width * job_length / job_width + 0.5;
    uint32_t height = proportional >= 1 && proportional < 65536 ? (uint32_t)proportional : 1;

    FILE *f = fopen(dst_thumbnail_filename, "wb");
    if (f == NULL)
        return 2;
    const uint16_t entries = 9;
    const uint32_t data_offset = 8 + 2 + entries * 12 + 4;
    fputs("II", f);
    put16(f, 42);
    put32(f, 8);
    put16(f, entries);
    entry(f, 256, 4, width);            /* ImageWidth */
    entry(f, 257, 4, height);           /* ImageLength */
    entry(f, 258, 3, 8);                /* BitsPerSample */
    entry(f, 259, 3, 1);                /* Compression: none */
    entry(f, 262, 3, 1);                /* PhotometricInterpretation: black is zero */
    entry(f, 273, 4, data_offset);      /* StripOffsets */
    entry(f, 277, 3, 1);                /* SamplesPerPixel */
    entry(f, 278, 4, height);           /* RowsPerStrip */
    entry(f, 279, 4, width * height);   /* StripByteCounts */
    put32(f, 0);
    for (uint32_t i = 0; i < width * height; i++)
        fputc(0xFF, f);
    int failed = ferror(f);
    if (fclose(f) != 0 || failed)
        return 2;
    if (ptr_height != NULL)
        *ptr_height = (int)height;
    return 0;
}
