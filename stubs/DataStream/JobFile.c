/*
 * Part of the stand-ins for the printer's native libraries (see DataStream.c):
 * reads a job file's document parameters; shared by libDataStream.so and libFlashJetDroplet.so.
 */
#include <stdio.h>
#include <arpa/inet.h>
#include "JobFile.h"

void doc_param_to_host(BppStartDocumentParam3D *param)
{
    uint32_t *numbers = &param->ColorCount;
    param->TimeStamp = ntohl(param->TimeStamp);
    for (int i = 0; i < 16; i++)
        numbers[i] = ntohl(numbers[i]);
}

int read_job_doc_param(const char *file, BppStartDocumentParam3D *param)
{
    uint32_t command[3];
    BppStartDocumentParam3D read;
    FILE *f = fopen(file, "rb");
    if (f == NULL)
        return 0;
    int ok = fread(command, sizeof command, 1, f) == 1 && ntohl(command[2]) == sizeof read
        && fread(&read, sizeof read, 1, f) == 1;
    fclose(f);
    if (!ok)
        return 0;
    doc_param_to_host(&read);
    *param = read;
    return 1;
}
