/*
 * Stand-in for the CAD program's native mesh library DentalBaseNative64, as bound by
 * src/DentalServices/Remote/DentalBaseNative.cs. Only the functions declared there are exported.
 *
 * A mesh holds float vertices (x,y,z), int triangles (3 vertex indices) and an opaque metadata blob.
 * Files are OBJ ("v x y z", "f a b c ..." with a/b/c forms; polygons are fan-triangulated).
 *
 * Compressed mesh format (MeshCompression_*), all integers and floats little-endian:
 *   "DBNM", version byte 1, then one zlib stream holding
 *   uint32 vertexCount, uint32 triangleCount, uint32 metadataLength,
 *   float32[3*vertexCount], int32[3*triangleCount], metadata bytes.
 *
 * Build: cc -shared -fPIC -O2 -o DentalBaseNative64.dll DentalBaseNative.c -lz
 */
#define _POSIX_C_SOURCE 200809L
#include <locale.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <zlib.h>

enum { RET_SUCCESS = 0, RET_NOTHING_DONE = 1, RET_INVALID_PARAM = 2, RET_FAILED = 3 };
enum { MeshFileFormat_OBJ = 1 };

typedef struct { void *data; int64_t size; } UnmanagedMemory;

typedef struct {
    float *v; int nv, capv;          /* vertices, 3 floats each; capv counts floats */
    int *t; int nt, capt;            /* triangles, 3 indices each; capt counts ints */
    unsigned char *meta; int nmeta;  /* metadata blob */
} Mesh;

static int grow(void **p, int *cap, int need, size_t elemSize)
{
    if (need <= *cap) return 1;
    int c = *cap ? *cap : 64;
    while (c < need) c *= 2;
    void *q = realloc(*p, (size_t)c * elemSize);
    if (!q) return 0;
    *p = q; *cap = c;
    return 1;
}

static void clear_mesh(Mesh *m)
{
    free(m->v); free(m->t); free(m->meta);
    memset(m, 0, sizeof *m);
}

static int set_meta(Mesh *m, const void *data, int len, int append)
{
    int old = append ? m->nmeta : 0;
    unsigned char *q = malloc((size_t)old + len + 1);
    if (!q) return RET_FAILED;
    if (old) memcpy(q, m->meta, old);
    if (len) memcpy(q + old, data, len);
    free(m->meta);
    m->meta = q; m->nmeta = old + len;
    return RET_SUCCESS;
}

/* ---- OBJ ---- */

static int add_vertex(Mesh *m, float x, float y, float z)
{
    if (!grow((void **)&m->v, &m->capv, 3 * (m->nv + 1), sizeof(float))) return 0;
    float *p = m->v + 3 * m->nv++;
    p[0] = x; p[1] = y; p[2] = z;
    return 1;
}

static int add_triangle(Mesh *m, int a, int b, int c)
{
    if (!grow((void **)&m->t, &m->capt, 3 * (m->nt + 1), sizeof(int))) return 0;
    int *p = m->t + 3 * m->nt++;
    p[0] = a; p[1] = b; p[2] = c;
    return 1;
}

/* Parses NUL-terminated OBJ text (modified in place). Expects the "C" numeric locale. */
static int parse_obj(char *text, Mesh *m)
{
    char *save = NULL;
    for (char *line = strtok_r(text, "\r\n", &save); line; line = strtok_r(NULL, "\r\n", &save)) {
        while (*line == ' ' || *line == '\t') line++;
        if (line[0] == 'v' && (line[1] == ' ' || line[1] == '\t')) {
            float x, y, z;
            if (sscanf(line + 2, "%f %f %f", &x, &y, &z) != 3) return RET_FAILED;
            if (!add_vertex(m, x, y, z)) return RET_FAILED;
        } else if (line[0] == 'f' && (line[1] == ' ' || line[1] == '\t')) {
            int first = 0, prev = 0, n = 0;
            char *s = line + 2, *end;
            for (;;) {
                long i = strtol(s, &end, 10);
                if (end == s) break;
                while (*end && *end != ' ' && *end != '\t') end++;   /* skip /vt/vn */
                s = end;
                if (i == 0) return RET_FAILED;
                long idx = i < 0 ? m->nv + i : i - 1;               /* negative: relative to the end */
                if (idx < 0 || idx > INT32_MAX) return RET_FAILED;
                if (n == 0) first = (int)idx;
                else if (n >= 2 && !add_triangle(m, first, prev, (int)idx)) return RET_FAILED;
                prev = (int)idx; n++;
            }
        }
    }
    for (int i = 0; i < 3 * m->nt; i++)
        if (m->t[i] >= m->nv) return RET_FAILED;
    return RET_SUCCESS;
}

static int load_obj_text(Mesh **out, const char *buf, size_t len)
{
    char *text = malloc(len + 1);
    Mesh *m = calloc(1, sizeof *m);
    int r = RET_FAILED;
    if (text && m) {
        memcpy(text, buf, len);
        text[len] = 0;
        locale_t c = newlocale(LC_NUMERIC_MASK, "C", (locale_t)0);
        locale_t old = c ? uselocale(c) : (locale_t)0;
        r = parse_obj(text, m);
        if (c) { uselocale(old); freelocale(c); }
    }
    free(text);
    if (r != RET_SUCCESS && m) { clear_mesh(m); free(m); m = NULL; }
    *out = m;
    return r;
}

static int read_file(const char *name, unsigned char **data, long *len)
{
    FILE *f = fopen(name, "rb");
    if (!f) return RET_FAILED;
    unsigned char *p = NULL;
    long n = -1;
    if (fseek(f, 0, SEEK_END) == 0 && (n = ftell(f)) >= 0 && fseek(f, 0, SEEK_SET) == 0
        && (p = malloc((size_t)n + 1)) && fread(p, 1, (size_t)n, f) == (size_t)n) {
        fclose(f);
        *data = p; *len = n;
        return RET_SUCCESS;
    }
    free(p);
    fclose(f);
    return RET_FAILED;
}

int MeshFileIO_load_mesh_from_file(Mesh **mesh, int format, const char *fileName, int readToothIds)
{
    (void)readToothIds;
    if (!mesh) return RET_INVALID_PARAM;
    *mesh = NULL;
    if (format != MeshFileFormat_OBJ || !fileName) return RET_INVALID_PARAM;
    unsigned char *data;
    long len;
    if (read_file(fileName, &data, &len) != RET_SUCCESS) return RET_FAILED;
    int r = load_obj_text(mesh, (const char *)data, (size_t)len);
    free(data);
    return r;
}

int MeshFileIO_load_mesh_from_buffer(Mesh **mesh, int format, const unsigned char *buffer, int bufferSize)
{
    if (!mesh) return RET_INVALID_PARAM;
    *mesh = NULL;
    if (format != MeshFileFormat_OBJ || bufferSize < 0 || (!buffer && bufferSize)) return RET_INVALID_PARAM;
    return load_obj_text(mesh, (const char *)buffer, (size_t)bufferSize);
}

int MeshFileIO_save_mesh_to_file(Mesh *mesh, int format, const char *fileName, unsigned flags)
{
    (void)flags;
    if (!mesh || format != MeshFileFormat_OBJ || !fileName) return RET_INVALID_PARAM;
    FILE *f = fopen(fileName, "w");
    if (!f) return RET_FAILED;
    locale_t c = newlocale(LC_NUMERIC_MASK, "C", (locale_t)0);
    locale_t old = c ? uselocale(c) : (locale_t)0;
    int ok = 1;
    for (int i = 0; i < mesh->nv && ok; i++) {
        const float *p = mesh->v + 3 * i;
        ok = fprintf(f, "v %.9g %.9g %.9g\n", p[0], p[1], p[2]) > 0;   /* 9 digits: floats read back exactly */
    }
    for (int i = 0; i < mesh->nt && ok; i++) {
        const int *p = mesh->t + 3 * i;
        ok = fprintf(f, "f %d %d %d\n", p[0] + 1, p[1] + 1, p[2] + 1) > 0;
    }
    if (c) { uselocale(old); freelocale(c); }
    if (fclose(f) != 0) ok = 0;
    return ok ? RET_SUCCESS : RET_FAILED;
}

/* ---- compression ---- */

static void put32(unsigned char *p, uint32_t x)
{
    p[0] = (unsigned char)x; p[1] = (unsigned char)(x >> 8);
    p[2] = (unsigned char)(x >> 16); p[3] = (unsigned char)(x >> 24);
}

static uint32_t get32(const unsigned char *p)
{
    return p[0] | (uint32_t)p[1] << 8 | (uint32_t)p[2] << 16 | (uint32_t)p[3] << 24;
}

int MeshCompression_compress_mesh_lossless(Mesh *mesh, UnmanagedMemory *outMemory)
{
    if (!mesh || !outMemory) return RET_INVALID_PARAM;
    size_t rawLen = 12 + 12 * (size_t)mesh->nv + 12 * (size_t)mesh->nt + (size_t)mesh->nmeta;
    unsigned char *raw = malloc(rawLen), *p = raw;
    uLongf zLen = compressBound((uLong)rawLen);
    unsigned char *out = malloc(5 + zLen);
    if (!raw || !out) { free(raw); free(out); return RET_FAILED; }
    put32(p, (uint32_t)mesh->nv); put32(p + 4, (uint32_t)mesh->nt); put32(p + 8, (uint32_t)mesh->nmeta);
    p += 12;
    for (int i = 0; i < 3 * mesh->nv; i++, p += 4) {
        uint32_t bits;
        memcpy(&bits, &mesh->v[i], 4);
        put32(p, bits);
    }
    for (int i = 0; i < 3 * mesh->nt; i++, p += 4) put32(p, (uint32_t)mesh->t[i]);
    if (mesh->nmeta) memcpy(p, mesh->meta, mesh->nmeta);
    memcpy(out, "DBNM\1", 5);
    int z = compress2(out + 5, &zLen, raw, (uLong)rawLen, Z_BEST_COMPRESSION);
    free(raw);
    if (z != Z_OK) { free(out); return RET_FAILED; }
    outMemory->data = out;
    outMemory->size = 5 + (int64_t)zLen;
    return RET_SUCCESS;
}

/* Inflates one zlib stream into a malloc'ed buffer. */
static int inflate_all(const unsigned char *in, size_t inLen, unsigned char **out, size_t *outLen)
{
    z_stream s;
    memset(&s, 0, sizeof s);
    if (inflateInit(&s) != Z_OK) return 0;
    size_t cap = inLen * 4 + 64, len = 0;
    unsigned char *buf = malloc(cap);
    s.next_in = (Bytef *)in;
    s.avail_in = (uInt)inLen;
    int z = Z_OK;
    while (buf && z == Z_OK) {
        if (len == cap) {
            unsigned char *q = realloc(buf, cap * 2);
            if (!q) { free(buf); buf = NULL; break; }
            buf = q; cap *= 2;
        }
        s.next_out = buf + len;
        s.avail_out = (uInt)(cap - len > 0x40000000 ? 0x40000000 : cap - len);
        uInt before = s.avail_out;
        z = inflate(&s, Z_NO_FLUSH);
        len += before - s.avail_out;
    }
    inflateEnd(&s);
    if (!buf || z != Z_STREAM_END) { free(buf); return 0; }
    *out = buf; *outLen = len;
    return 1;
}

int MeshCompression_decompress_mesh(Mesh **mesh, const unsigned char *data, int length)
{
    if (!mesh) return RET_INVALID_PARAM;
    *mesh = NULL;
    if (!data || length < 5 || memcmp(data, "DBNM\1", 5) != 0) return RET_INVALID_PARAM;
    unsigned char *raw;
    size_t rawLen;
    if (!inflate_all(data + 5, (size_t)length - 5, &raw, &rawLen)) return RET_FAILED;
    int r = RET_FAILED;
    Mesh *m = calloc(1, sizeof *m);
    if (m && rawLen >= 12) {
        uint32_t nv = get32(raw), nt = get32(raw + 4), nmeta = get32(raw + 8);
        const unsigned char *p = raw + 12;
        if (nv <= INT32_MAX / 3 && nt <= INT32_MAX / 3 && nmeta <= INT32_MAX
            && rawLen == 12 + 12 * (uint64_t)nv + 12 * (uint64_t)nt + nmeta
            && (m->v = malloc(12 * (size_t)nv + 1)) && (m->t = malloc(12 * (size_t)nt + 1))
            && set_meta(m, p + 12 * (size_t)nv + 12 * (size_t)nt, (int)nmeta, 0) == RET_SUCCESS) {
            m->nv = (int)nv; m->capv = 3 * m->nv;
            m->nt = (int)nt; m->capt = 3 * m->nt;
            r = RET_SUCCESS;
            for (uint32_t i = 0; i < 3 * nv; i++, p += 4) {
                uint32_t bits = get32(p);
                memcpy(&m->v[i], &bits, 4);
            }
            for (uint32_t i = 0; i < 3 * nt; i++, p += 4) {
                m->t[i] = (int)get32(p);
                if (m->t[i] < 0 || m->t[i] >= (int)nv) r = RET_FAILED;
            }
        }
    }
    free(raw);
    if (r != RET_SUCCESS && m) { clear_mesh(m); free(m); m = NULL; }
    *mesh = m;
    return r;
}

/* ---- metadata ---- */

int Mesh_store_metadata_to_buffer(Mesh *mesh, UnmanagedMemory *outMemory)
{
    if (!mesh || !outMemory) return RET_INVALID_PARAM;
    void *p = malloc((size_t)mesh->nmeta + 1);
    if (!p) return RET_FAILED;
    if (mesh->nmeta) memcpy(p, mesh->meta, mesh->nmeta);
    outMemory->data = p;
    outMemory->size = mesh->nmeta;
    return RET_SUCCESS;
}

int Mesh_restore_metadata_from_buffer(Mesh *mesh, const void *buffer, int bufferSize, int removeExistingMetaData)
{
    if (!mesh || bufferSize < 0 || (!buffer && bufferSize)) return RET_INVALID_PARAM;
    return set_meta(mesh, buffer, bufferSize, !removeExistingMetaData);
}

int Mesh_store_metadata_to_file(Mesh *mesh, const char *metadataFileName)
{
    if (!mesh || !metadataFileName) return RET_INVALID_PARAM;
    FILE *f = fopen(metadataFileName, "wb");
    if (!f) return RET_FAILED;
    int ok = fwrite(mesh->meta, 1, (size_t)mesh->nmeta, f) == (size_t)mesh->nmeta;
    if (fclose(f) != 0) ok = 0;
    return ok ? RET_SUCCESS : RET_FAILED;
}

int Mesh_restore_metadata_from_file(Mesh *mesh, const char *metadataFileName)
{
    if (!mesh || !metadataFileName) return RET_INVALID_PARAM;
    unsigned char *data;
    long len;
    if (read_file(metadataFileName, &data, &len) != RET_SUCCESS) return RET_FAILED;
    int r = len > INT32_MAX ? RET_FAILED : set_meta(mesh, data, (int)len, 0);
    free(data);
    return r;
}

/* ---- counts, copy, free ---- */

int Mesh_get_vertex_count(Mesh *mesh, int *vertexCount)
{
    if (!mesh || !vertexCount) return RET_INVALID_PARAM;
    *vertexCount = mesh->nv;
    return RET_SUCCESS;
}

int Mesh_get_triangle_count(Mesh *mesh, int *triangleCount)
{
    if (!mesh || !triangleCount) return RET_INVALID_PARAM;
    *triangleCount = mesh->nt;
    return RET_SUCCESS;
}

int Mesh_copy_data(Mesh *targetMesh, Mesh *sourceMesh)
{
    if (!targetMesh || !sourceMesh) return RET_INVALID_PARAM;
    if (targetMesh == sourceMesh) return RET_NOTHING_DONE;
    Mesh c = { 0 };
    c.v = malloc(12 * (size_t)sourceMesh->nv + 1);
    c.t = malloc(12 * (size_t)sourceMesh->nt + 1);
    if (!c.v || !c.t || set_meta(&c, sourceMesh->meta, sourceMesh->nmeta, 0) != RET_SUCCESS) {
        clear_mesh(&c);
        return RET_FAILED;
    }
    if (sourceMesh->nv) memcpy(c.v, sourceMesh->v, 12 * (size_t)sourceMesh->nv);
    if (sourceMesh->nt) memcpy(c.t, sourceMesh->t, 12 * (size_t)sourceMesh->nt);
    c.nv = sourceMesh->nv; c.capv = 3 * c.nv;
    c.nt = sourceMesh->nt; c.capt = 3 * c.nt;
    clear_mesh(targetMesh);
    *targetMesh = c;
    return RET_SUCCESS;
}

int free_mesh(Mesh *mesh)
{
    if (!mesh) return RET_INVALID_PARAM;
    clear_mesh(mesh);
    free(mesh);
    return RET_SUCCESS;
}

int free_memory(UnmanagedMemory *memory)
{
    if (!memory) return RET_INVALID_PARAM;
    free(memory->data);
    memory->data = NULL;
    memory->size = 0;
    return RET_SUCCESS;
}
