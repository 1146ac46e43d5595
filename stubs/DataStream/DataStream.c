/*
 * Stand-in for the printer's native spooler library DataStream.dll, which can't be had here.
 * Built with gcc into libDataStream.so beside JobParser.dll (src/JobParser.csproj), so that
 * JobParser's DataStream class runs under Mono. Only the functions that JobParser calls:
 * reading a job file's document parameters, a spooler that reads a job and "prints" its layers
 * with progress callbacks (no device is driven), and the network monitor that takes jobs from a RIP.
 *
 * Monitor protocol: a BppCommand (Magic, Command, ParamSize; network byte order), then ParamSize bytes.
 *   DOC_START_CMD: 580 bytes of BppStartDocumentParam3D as the RIP sent them, then the start layer,
 *                  z-down layers and layer thickness (three network-order uints): ParamSize 592.
 *   STOP_JOB_CMD:  stops the current job.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <pthread.h>
#include <netinet/in.h>
#include <arpa/inet.h>
#include <sys/socket.h>
#include "JobFile.h"

#define DOC_START_CMD 0
#define STOP_JOB_CMD 0x10
#define DOC_START_PARAM_SIZE 592
#define READ_CHUNK (1 << 20)
#define LAYER_PAUSE_US 100000

typedef void (*ReportProgressHandler)(float progress, int layer_id, int is_completed);
typedef void (*ReportStartPrintHandler)(uint32_t total_passes, uint32_t layers, uint32_t passes_in_layer);
typedef void (*NotifyMonitorGetDocParam)(void *doc_param, uint32_t start_layer, uint32_t down_layers, uint32_t layer_thickness);
typedef void (*NotifyMonitorStopJob)(void);

typedef struct Spooler {
    char file[4096];
    int network;
    uint32_t layers, start_layer, passes;
    ReportProgressHandler read_progress, printing_progress;
    ReportStartPrintHandler start_print;
    pthread_t thread;
    int started;
    volatile int stop;
} Spooler;

int GetDocumentParam(const char *file, BppStartDocumentParam3D *param)
{
    return read_job_doc_param(file, param);
}

/* ---- the serialized PrintImage (XmlSerializer output) ---- */

static int xml_value(const char *xml, const char *tag, char *out, size_t size)
{
    static const char *entities[][2] = { { "&amp;", "&" }, { "&lt;", "<" }, { "&gt;", ">" }, { "&quot;", "\"" }, { "&apos;", "'" } };
    char open[64];
    snprintf(open, sizeof open, "<%s>", tag);
    const char *s = strstr(xml, open);
    if (s == NULL)
        return 0;
    s += strlen(open);
    size_t n = 0;
    while (*s && *s != '<' && n + 1 < size) {
        size_t skip = 1;
        char c = *s;
        for (size_t i = 0; c == '&' && i < sizeof entities / sizeof entities[0]; i++)
            if (strncmp(s, entities[i][0], strlen(entities[i][0])) == 0) {
                c = entities[i][1][0];
                skip = strlen(entities[i][0]);
            }
        out[n++] = c;
        s += skip;
    }
    out[n] = 0;
    return 1;
}

static uint32_t xml_uint(const char *xml, const char *tag)
{
    char value[32];
    return xml_value(xml, tag, value, sizeof value) ? (uint32_t)strtoul(value, NULL, 10) : 0;
}

void *OpenSpooler(const char *label, const uint8_t *pds, uint32_t pds_len, const uint8_t *pis, uint32_t pis_len, int *errc)
{
    char type[32] = "";
    char *xml = calloc(pis_len + 1, 1);
    Spooler *h = calloc(1, sizeof *h);
    memcpy(xml, pis, pis_len);
    xml_value(xml, "_full_name", h->file, sizeof h->file);
    xml_value(xml, "_job_type", type, sizeof type);
    h->network = strcmp(type, "JID_Network") == 0 || strcmp(type, "AGCTPRT") == 0;
    h->layers = xml_uint(xml, "_layers");
    h->start_layer = xml_uint(xml, "_start_layer_id");
    h->passes = xml_uint(xml, "_pass_number");
    free(xml);

    *errc = 1;
    FILE *f = h->network ? NULL : fopen(h->file, "rb");
    if (!h->network && f == NULL)
        *errc = -2001;
    if (f != NULL)
        fclose(f);
    return h;
}

void RegisterReadFileProgressCallBack(Spooler *h, ReportProgressHandler fn) { h->read_progress = fn; }
void RegisterPrintingProgressCallBack(Spooler *h, ReportProgressHandler fn) { h->printing_progress = fn; }
void RegisterStartPrintCallBack(Spooler *h, ReportStartPrintHandler fn) { h->start_print = fn; }

static void read_job_file(Spooler *h)
{
    FILE *f = h->network ? NULL : fopen(h->file, "rb");
    if (f != NULL) {
        char *chunk = malloc(READ_CHUNK);
        fseek(f, 0, SEEK_END);
        long size = ftell(f), done = 0;
        fseek(f, 0, SEEK_SET);
        size_t n;
        while (!h->stop && (n = fread(chunk, 1, READ_CHUNK, f)) > 0) {
            done += (long)n;
            if (done < size && h->read_progress)
                h->read_progress((float)done / size, 0, 0);
        }
        free(chunk);
        fclose(f);
    }
    if (h->read_progress)
        h->read_progress(1.0f, 0, 1);
}

static void *print_job(void *arg)
{
    Spooler *h = arg;
    read_job_file(h);
    if (h->start_print)
        h->start_print(h->layers * h->passes, h->layers, h->passes);
    uint32_t layer = h->start_layer;
    uint32_t todo = h->layers > h->start_layer ? h->layers - h->start_layer : 0;
    do {
        usleep(LAYER_PAUSE_US);
        if (h->stop)
            break;
        float progress = todo ? (float)(layer + 1 - h->start_layer) / todo : 1.0f;
        if (h->printing_progress)
            h->printing_progress(progress, (int)layer, layer + 1 >= h->layers);
    } while (++layer < h->layers);
    return NULL;
}

int BeginJob(Spooler *h)
{
    h->stop = 0;
    h->started = pthread_create(&h->thread, NULL, print_job, h) == 0;
    return h->started;
}

int StopJob(Spooler *h)
{
    h->stop = 1;
    return 1;
}

/* ---- the network monitor ---- */

static pthread_mutex_t s_monitor_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t s_monitor_read = PTHREAD_COND_INITIALIZER;
static int s_job_handed_on = 0;
static int s_listener = -1;
static NotifyMonitorGetDocParam s_notify;
static NotifyMonitorStopJob s_notify_stop;

int SetTcpMonitorReadEvent(void)
{
    pthread_mutex_lock(&s_monitor_lock);
    s_job_handed_on = 0;
    pthread_cond_broadcast(&s_monitor_read);
    pthread_mutex_unlock(&s_monitor_lock);
    return 0;
}

int EndJob(Spooler *h)
{
    if (h->started)
        pthread_join(h->thread, NULL);
    h->started = 0;
    SetTcpMonitorReadEvent();
    return 1;
}

void CloseSpooler(Spooler *h)
{
    if (h == NULL)
        return;
    h->stop = 1;
    if (h->started)
        pthread_join(h->thread, NULL);
    free(h);
}

static int read_all(int fd, void *buf, size_t len)
{
    for (size_t done = 0; done < len;) {
        ssize_t n = recv(fd, (char *)buf + done, len - done, 0);
        if (n <= 0)
            return 0;
        done += (size_t)n;
    }
    return 1;
}

static void *monitor_connection(void *arg)
{
    int fd = (int)(intptr_t)arg;
    uint32_t command[3];
    while (read_all(fd, command, sizeof command)) {
        uint32_t code = ntohl(command[1]), size = ntohl(command[2]);
        if (code == STOP_JOB_CMD) {
            s_notify_stop();
        }
        if (code == DOC_START_CMD && size == DOC_START_PARAM_SIZE) {
            pthread_mutex_lock(&s_monitor_lock);
            while (s_job_handed_on)
                pthread_cond_wait(&s_monitor_read, &s_monitor_lock);
            pthread_mutex_unlock(&s_monitor_lock);
            uint8_t param[DOC_START_PARAM_SIZE];
            if (!read_all(fd, param, sizeof param))
                break;
            uint32_t layers[3];
            memcpy(layers, param + sizeof(BppStartDocumentParam3D), sizeof layers);
            pthread_mutex_lock(&s_monitor_lock);
            s_job_handed_on = 1;
            pthread_mutex_unlock(&s_monitor_lock);
            s_notify(param, ntohl(layers[0]), ntohl(layers[1]), ntohl(layers[2]));
            continue;
        }
        for (uint8_t skip; size > 0 && read_all(fd, &skip, 1); size--)
            ;
    }
    close(fd);
    return NULL;
}

static void *monitor_listen(void *arg)
{
    for (;;) {
        int fd = accept(s_listener, NULL, NULL);
        pthread_t thread;
        if (fd >= 0 && pthread_create(&thread, NULL, monitor_connection, (void *)(intptr_t)fd) == 0)
            pthread_detach(thread);
    }
    return NULL;
}

/* -2: port over 65534; -1: can't listen; 1: a monitor already runs; 0: started. */
int LauchMonitor(NotifyMonitorGetDocParam notify, NotifyMonitorStopJob notify_stop, uint32_t port, int loopback)
{
    if (port > 65534)
        return -2;
    pthread_mutex_lock(&s_monitor_lock);
    int result = 1;
    if (s_listener < 0) {
        int fd = socket(AF_INET, SOCK_STREAM, 0), on = 1;
        struct sockaddr_in addr = { .sin_family = AF_INET, .sin_port = htons((uint16_t)port) };
        addr.sin_addr.s_addr = htonl(loopback ? INADDR_LOOPBACK : INADDR_ANY);
        setsockopt(fd, SOL_SOCKET, SO_REUSEADDR, &on, sizeof on);
        pthread_t thread;
        result = -1;
        if (fd >= 0 && bind(fd, (struct sockaddr *)&addr, sizeof addr) == 0 && listen(fd, 8) == 0) {
            s_listener = fd;
            s_notify = notify;
            s_notify_stop = notify_stop;
            result = pthread_create(&thread, NULL, monitor_listen, NULL) == 0 ? 0 : -1;
            pthread_detach(thread);
        } else if (fd >= 0) {
            close(fd);
        }
    }
    pthread_mutex_unlock(&s_monitor_lock);
    return result;
}
