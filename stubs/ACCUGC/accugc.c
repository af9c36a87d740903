/*
 * Stand-in for the native ACCUGC.DLL geocoder (not available), built by gcc as libaccugc.so and
 * mapped in place of ACCUGC.DLL for Mono by GeoCodeB.dll.config. It serves the agc_* calls that
 * iGeoCd declares from a plain text data file instead of the vendor's data:
 *   line 1: the effective date (e.g. 202406)
 *   then one segment per line, sorted by ZIP:
 *   zip|lat_from|lon_from|lat_to|lon_to|state|county|state_fips|county_fips|tlid|carrier_route|pmsa|cmsa|tract|block|side
 * Coordinates are whole numbers (e.g. millionths of a degree). The structs mirror iGeoCd's layouts.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

typedef struct { char datapath[256]; char errormsg[256]; } TagOpenAgc;
typedef struct { double latitude_from, longitude_from, latitude_to, longitude_to; } TagDecimalLocationAgc;
typedef struct { int degrees, minutes, seconds; } TagDegreesAgc;
typedef struct { TagDegreesAgc latitude_from, longitude_from, latitude_to, longitude_to; } TagDegreesLocationAgc;
typedef struct
{
    char zip_code1[11];
    int64_t latitude_from, longitude_from, latitude_to, longitude_to;
    char state_abbrev[3];
    char county_name[33];
    char state_fips[3];
    char county_fips[4];
    char tlid[11];
    char carrier_route[5];
    char pmsa_code[5];
    char cmsa_code[5];
    char tract_number[7];
    char block_number[5];
    char side_flag;
    TagDecimalLocationAgc dec_latlong;
    TagDegreesLocationAgc deg_latlong;
} TagDataAgc;
typedef struct { char zip_code[11]; int match_level; int record_count; TagDataAgc record; } TagInquiryAgc;

#define MAX_HANDLES 8
typedef struct { int used; char date[7]; TagDataAgc *recs; int count; int first; int found; int cursor; } GeoFile;
static GeoFile files[MAX_HANDLES];

static void copy_field(char *dst, size_t size, const char *src)
{
    strncpy(dst, src, size - 1);
    dst[size - 1] = '\0';
}

static void fill_record(TagDataAgc *r, char *line)
{
    char *f[16] = { 0 };
    int n = 0;
    char *p = line;
    memset(r, 0, sizeof(*r));
    while (n < 16)
    {
        f[n++] = p;
        p = strchr(p, '|');
        if (p == NULL)
            break;
        *p++ = '\0';
    }
    for (; n < 16; n++)
        f[n] = "";
    copy_field(r->zip_code1, sizeof(r->zip_code1), f[0]);
    r->latitude_from = atoll(f[1]);
    r->longitude_from = atoll(f[2]);
    r->latitude_to = atoll(f[3]);
    r->longitude_to = atoll(f[4]);
    copy_field(r->state_abbrev, sizeof(r->state_abbrev), f[5]);
    copy_field(r->county_name, sizeof(r->county_name), f[6]);
    copy_field(r->state_fips, sizeof(r->state_fips), f[7]);
    copy_field(r->county_fips, sizeof(r->county_fips), f[8]);
    copy_field(r->tlid, sizeof(r->tlid), f[9]);
    copy_field(r->carrier_route, sizeof(r->carrier_route), f[10]);
    copy_field(r->pmsa_code, sizeof(r->pmsa_code), f[11]);
    copy_field(r->cmsa_code, sizeof(r->cmsa_code), f[12]);
    copy_field(r->tract_number, sizeof(r->tract_number), f[13]);
    copy_field(r->block_number, sizeof(r->block_number), f[14]);
    r->side_flag = f[15][0];
    r->dec_latlong.latitude_from = r->latitude_from / 1e6;
    r->dec_latlong.longitude_from = r->longitude_from / 1e6;
    r->dec_latlong.latitude_to = r->latitude_to / 1e6;
    r->dec_latlong.longitude_to = r->longitude_to / 1e6;
}

static GeoFile *get(int h)
{
    return (h >= 0 && h < MAX_HANDLES && files[h].used) ? &files[h] : NULL;
}

int agc_open(TagOpenAgc *open)
{
    char line[512];
    int h;
    FILE *in;
    for (h = 0; h < MAX_HANDLES && files[h].used; h++)
        ;
    in = fopen(open->datapath, "r");
    if (h == MAX_HANDLES || in == NULL || fgets(line, sizeof(line), in) == NULL)
    {
        copy_field(open->errormsg, sizeof(open->errormsg), h == MAX_HANDLES ? "too many open files" : "cannot open geocoder data");
        if (in != NULL)
            fclose(in);
        return -1;
    }
    memset(&files[h], 0, sizeof(files[h]));
    line[strcspn(line, "\r\n")] = '\0';
    copy_field(files[h].date, sizeof(files[h].date), line);
    while (fgets(line, sizeof(line), in) != NULL)
    {
        line[strcspn(line, "\r\n")] = '\0';
        if (line[0] == '\0')
            continue;
        files[h].recs = realloc(files[h].recs, (files[h].count + 1) * sizeof(TagDataAgc));
        fill_record(&files[h].recs[files[h].count++], line);
    }
    fclose(in);
    files[h].used = 1;
    open->errormsg[0] = '\0';
    return h;
}

int agc_close(int h)
{
    GeoFile *g = get(h);
    if (g == NULL)
        return -1;
    free(g->recs);
    memset(g, 0, sizeof(*g));
    return 0;
}

void agc_date(int h, char *date)
{
    GeoFile *g = get(h);
    strcpy(date, g != NULL ? g->date : "");
}

void agc_version(char *version, int len)
{
    if (len > 0)
    {
        strncpy(version, "ACCUGC stand-in 1.0", len - 1);
        version[len - 1] = '\0';
    }
}

/* Finds the segments whose ZIP starts with the inquiry's ZIP; the first one goes into the record. */
int agc_inquiry(int h, TagInquiryAgc *inq)
{
    GeoFile *g = get(h);
    size_t len = strlen(inq->zip_code);
    int i;
    inq->record_count = 0;
    inq->match_level = 0;
    if (g == NULL || len == 0)
        return -1;
    g->found = 0;
    for (i = 0; i < g->count; i++)
    {
        if (strncmp(g->recs[i].zip_code1, inq->zip_code, len) == 0)
        {
            if (g->found++ == 0)
                g->first = i;
        }
    }
    if (g->found == 0)
        return -1;
    inq->record_count = g->found;
    inq->match_level = (int)len;
    inq->record = g->recs[g->first];
    return 0;
}

/* As agc_inquiry, with the record's coordinates set to the mean midpoint of the matching segments. */
int agc_midpoint(int h, TagInquiryAgc *inq)
{
    GeoFile *g = get(h);
    int64_t lat = 0, lon = 0;
    int i;
    if (agc_inquiry(h, inq) != 0)
        return -1;
    for (i = g->first; i < g->first + g->found; i++)
    {
        lat += (g->recs[i].latitude_from + g->recs[i].latitude_to) / 2;
        lon += (g->recs[i].longitude_from + g->recs[i].longitude_to) / 2;
    }
    inq->record.latitude_from = inq->record.latitude_to = lat / g->found;
    inq->record.longitude_from = inq->record.longitude_to = lon / g->found;
    inq->record.dec_latlong.latitude_from = inq->record.dec_latlong.latitude_to = inq->record.latitude_from / 1e6;
    inq->record.dec_latlong.longitude_from = inq->record.dec_latlong.longitude_to = inq->record.longitude_from / 1e6;
    return 0;
}

/* recnum is 1-based within the segments found by the last inquiry. */
int agc_record(int h, TagDataAgc *data, int recnum)
{
    GeoFile *g = get(h);
    if (g == NULL || recnum < 1 || recnum > g->found)
        return -1;
    *data = g->recs[g->first + recnum - 1];
    return 0;
}

int agc_scroll_first(int h, TagDataAgc *data, const char *start_pos)
{
    GeoFile *g = get(h);
    int i;
    if (g == NULL)
        return -1;
    for (i = 0; i < g->count && strcmp(g->recs[i].zip_code1, start_pos) < 0; i++)
        ;
    g->cursor = i;
    if (i == g->count)
        return -1;
    *data = g->recs[i];
    return 0;
}

int agc_scroll_next(int h, TagDataAgc *data)
{
    GeoFile *g = get(h);
    if (g == NULL || g->cursor + 1 >= g->count)
        return -1;
    *data = g->recs[++g->cursor];
    return 0;
}
