/*
 * Part of the stand-ins for the printer's native libraries (see DataStream.c):
 * the job file's document parameters, as JobParser's BppStartDocumentParam3D marshals them.
 */
#ifndef JOBFILE_H
#define JOBFILE_H

#include <stdint.h>

typedef struct BppStartDocumentParam3D {
    uint32_t TimeStamp;
    char Name[256];
    char Owner[256];
    uint32_t ColorCount, PassNumber, BiDirection;
    uint32_t MotionProfileX, MotionProfileY, MotionProfileZ;
    uint32_t PhyResolutionX, PhyResolutionY, PhyResolutionZ;
    uint32_t RipResolutionX, RipResolutionY, RipResolutionZ;
    uint32_t Bpp, Width, Length, PageCount;
} BppStartDocumentParam3D;

_Static_assert(sizeof(BppStartDocumentParam3D) == 580, "BppStartDocumentParam3D is 580 bytes");

/* The numbers of a parameter block as sent (network byte order) to host order. */
void doc_param_to_host(BppStartDocumentParam3D *param);

/* A job file starts with a BppCommand (Magic, Command, ParamSize) whose ParamSize is 580,
 * then the 580 bytes of BppStartDocumentParam3D, all in network byte order.
 * Fills *param in host order; returns 1, or 0 when the file can't be opened or doesn't start so. */
int read_job_doc_param(const char *file, BppStartDocumentParam3D *param);

#endif
