/*
 * Stand-in for kernel32.dll (Windows) under Mono on Linux.
 *
 * Provides only the entry points the project calls:
 *  - NTFS volume access: CreateFileW on "\\.\X:" opens the NTFS image file named by the
 *    environment variable NTFS_IMAGE_X; ReadFile, SetFilePointerEx, CloseHandle, and
 *    DeviceIoControl with FSCTL_GET_NTFS_VOLUME_DATA, FSCTL_GET_NTFS_FILE_RECORD and the USN
 *    change journal FSCTLs (the journal is kept in "<image>.usnjrnl" + "<image>.usnjrnl.snap",
 *    built by comparing the image's MFT with a snapshot of it).
 *  - Named shared memory: CreateFileMapping, OpenFileMapping, MapViewOfFile,
 *    UnmapViewOfFile, VirtualQuery, on POSIX shm_open objects.
 *  - GetLastError (SetLastError for advapi32/user32), RtlZeroMemory, GetLongPathNameW,
 *    GetVolumeInformationW.
 * Mono passes strings as UTF-16 to the ...W names (CharSet.Unicode) and as UTF-8 to the others.
 * Errors: errno is set to the Win32 error code (Mono's Marshal.GetLastWin32Error reads errno)
 * and kept per thread for GetLastError.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/file.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define API __attribute__((visibility("default")))
typedef uint8_t u8; typedef uint16_t u16; typedef uint32_t u32; typedef uint64_t u64; typedef int64_t i64;

/* ---- errors ---- */
static __thread u32 last_err;
static void set_err(u32 e) { last_err = e; errno = (int)e; }
static int fail(u32 e) { set_err(e); return 0; }
static u32 win_err(int e)
{
	switch (e) {
	case ENOENT: return 2; case ENOTDIR: return 3; case EACCES: case EPERM: return 5;
	case EEXIST: return 80; case ENOMEM: return 8; case EINVAL: return 87; case EMFILE: return 4;
	default: return 31;
	}
}
API u32 GetLastError(void) { return last_err; }
API void SetLastError(u32 e) { set_err(e); }

/* ---- memory helper (the dllmap replaces Mono's own kernel32 map, which had it) ---- */
API void RtlZeroMemory(void *d, u32 n) { memset(d, 0, n); }

/* ---- little-endian field access and string conversion ---- */
static u16 g16(const u8 *p) { u16 v; memcpy(&v, p, 2); return v; }
static u32 g32(const u8 *p) { u32 v; memcpy(&v, p, 4); return v; }
static u64 g64(const u8 *p) { u64 v; memcpy(&v, p, 8); return v; }
static void p16(u8 *p, u16 v) { memcpy(p, &v, 2); }
static void p32(u8 *p, u32 v) { memcpy(p, &v, 4); }
static void p64(u8 *p, u64 v) { memcpy(p, &v, 8); }

/* UTF-16 (NUL-terminated) -> malloc'ed UTF-8 (user32 uses it too) */
API char *u16to8(const u16 *s)
{
	size_t n = 0; while (s[n]) n++;
	char *o = malloc(n * 3 + 1), *q = o;
	for (size_t i = 0; i < n; i++) {
		u32 c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (c < 0x80) *q++ = c;
		else if (c < 0x800) { *q++ = 0xC0 | c >> 6; *q++ = 0x80 | (c & 63); }
		else if (c < 0x10000) { *q++ = 0xE0 | c >> 12; *q++ = 0x80 | (c >> 6 & 63); *q++ = 0x80 | (c & 63); }
		else { *q++ = 0xF0 | c >> 18; *q++ = 0x80 | (c >> 12 & 63); *q++ = 0x80 | (c >> 6 & 63); *q++ = 0x80 | (c & 63); }
	}
	*q = 0; return o;
}
/* UTF-8 -> UTF-16 into o (capacity cap units, NUL-terminated if room); returns units (no NUL) */
static size_t u8to16(const char *s, u16 *o, size_t cap)
{
	size_t n = 0; const u8 *p = (const u8 *)s;
	while (*p) {
		u32 c = *p++; int k = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (k) c &= 0x3F >> k;
		while (k-- && (*p & 0xC0) == 0x80) c = c << 6 | (*p++ & 63);
		if (c >= 0x10000) { if (n + 1 < cap) { o[n] = 0xD800 + ((c - 0x10000) >> 10); o[n + 1] = 0xDC00 + (c & 0x3FF); } n += 2; }
		else { if (n < cap) o[n] = c; n++; }
	}
	if (n < cap) o[n] = 0;
	return n;
}
/* A plain (non-W, non-A) name may get UTF-16 from an ExactSpelling Unicode import: detect it */
static char *any_to8(const void *s)
{
	const u8 *b = s;
	return b[0] && !b[1] ? u16to8(s) : strdup(s);
}

/* ---- handle table (volumes, files, file mappings) ---- */
enum { H_VOL = 1, H_FILE, H_MAP };
typedef struct { int type, fd, creator; i64 pos; char *path; u64 size; } hobj;
static hobj **htab; static int hcap;
static pthread_mutex_t hmx = PTHREAD_MUTEX_INITIALIZER;

static void *hnew(hobj *o)
{
	pthread_mutex_lock(&hmx);
	int i = 0;
	while (i < hcap && htab[i]) i++;
	if (i == hcap) { hcap = hcap ? hcap * 2 : 64; htab = realloc(htab, hcap * sizeof *htab); memset(htab + i, 0, (hcap - i) * sizeof *htab); }
	htab[i] = o;
	pthread_mutex_unlock(&hmx);
	return (void *)(intptr_t)((i + 1) * 4);
}
static hobj *hget(void *h, int type)
{
	intptr_t i = (intptr_t)h / 4 - 1; hobj *o = NULL;
	pthread_mutex_lock(&hmx);
	if ((intptr_t)h % 4 == 0 && i >= 0 && i < hcap && htab[i] && (!type || htab[i]->type == type)) o = htab[i];
	pthread_mutex_unlock(&hmx);
	if (!o) set_err(6); /* ERROR_INVALID_HANDLE */
	return o;
}

/* ======================= NTFS image ======================= */
typedef struct { i64 vcn, lcn, len; } run_t;      /* lcn -1 = sparse */
typedef struct {
	int fd; u32 bps, bpc, recsz; i64 sectors, clusters, mftlcn, mirrlcn; u64 serial;
	i64 mftinit, mftalloc; run_t *runs; int nruns;
} vol_t;

static int apply_fixup(u8 *r, u32 size)
{
	if (memcmp(r, "FILE", 4)) return 0;
	u16 uo = g16(r + 4), un = g16(r + 6);
	if ((u32)uo + un * 2u > size || un == 0) return 0;
	for (u32 i = 1; i < un && i * 512 <= size; i++) {
		if (g16(r + i * 512 - 2) != g16(r + uo)) return 0;
		memcpy(r + i * 512 - 2, r + uo + i * 2, 2);
	}
	return 1;
}
/* next attribute of the given type after 'prev' (NULL: first); type 0 = any */
static u8 *find_attr(u8 *rec, u32 recsz, u32 type, u8 *prev)
{
	u8 *a = prev ? prev + g32(prev + 4) : rec + g16(rec + 0x14);
	while (a + 16 <= rec + recsz && g32(a) != 0xFFFFFFFF && g32(a + 4) >= 16 && a + g32(a + 4) <= rec + recsz) {
		if (!type || g32(a) == type) return a;
		a += g32(a + 4);
	}
	return NULL;
}
static u8 *res_value(u8 *a, u32 *len) { if (len) *len = g32(a + 0x10); return a + g16(a + 0x14); }

static int parse_runs(u8 *a, run_t **out)
{
	u8 *p = a + g16(a + 0x20), *end = a + g32(a + 4);
	i64 vcn = g64(a + 0x10), lcn = 0; int n = 0; run_t *r = NULL;
	while (p < end && *p) {
		int ls = *p & 15, os = *p >> 4; i64 len = 0, off = 0;
		for (int i = 0; i < ls; i++) len |= (i64)p[1 + i] << (8 * i);
		for (int i = 0; i < os; i++) off |= (i64)p[1 + ls + i] << (8 * i);
		if (os && (p[ls + os] & 0x80)) off |= -((i64)1 << (8 * os));
		lcn += off;
		r = realloc(r, (n + 1) * sizeof *r);
		r[n++] = (run_t){ vcn, os ? lcn : -1, len };
		vcn += len; p += 1 + ls + os;
	}
	*out = r; return n;
}
/* read len bytes at byte offset off of a non-resident stream */
static int read_stream(vol_t *v, run_t *r, int n, i64 off, u8 *buf, i64 len)
{
	while (len > 0) {
		i64 vcn = off / v->bpc, in = off % v->bpc; int i;
		for (i = 0; i < n && !(vcn >= r[i].vcn && vcn < r[i].vcn + r[i].len); i++);
		if (i == n) return 0;
		i64 chunk = (r[i].vcn + r[i].len - vcn) * v->bpc - in;
		if (chunk > len) chunk = len;
		if (r[i].lcn < 0) memset(buf, 0, chunk);
		else if (pread(v->fd, buf, chunk, (r[i].lcn + vcn - r[i].vcn) * v->bpc + in) != chunk) return 0;
		buf += chunk; off += chunk; len -= chunk;
	}
	return 1;
}
static void vol_free(vol_t *v) { free(v->runs); v->runs = NULL; }

/* read boot sector and the $MFT's own record (record 0) with its data runs */
static int vol_load(int fd, vol_t *v)
{
	u8 b[512];
	memset(v, 0, sizeof *v); v->fd = fd;
	if (pread(fd, b, 512, 0) != 512 || memcmp(b + 3, "NTFS    ", 8)) return fail(1005); /* ERROR_UNRECOGNIZED_VOLUME */
	v->bps = g16(b + 0x0B);
	u32 spc = b[0x0D] <= 0x80 ? b[0x0D] : 1u << (256 - b[0x0D]);
	v->bpc = v->bps * spc;
	v->sectors = g64(b + 0x28); v->clusters = v->sectors / spc;
	v->mftlcn = g64(b + 0x30); v->mirrlcn = g64(b + 0x38); v->serial = g64(b + 0x48);
	int8_t c = (int8_t)b[0x40];
	v->recsz = c > 0 ? c * v->bpc : 1u << -c;
	if (!v->bps || !v->bpc || v->recsz < 512 || v->recsz > 65536) return fail(1005);
	u8 *r = malloc(v->recsz), *a;
	int ok = pread(fd, r, v->recsz, v->mftlcn * v->bpc) == v->recsz && apply_fixup(r, v->recsz);
	for (a = ok ? find_attr(r, v->recsz, 0x80, NULL) : NULL; a && (a[9] || !a[8]); a = find_attr(r, v->recsz, 0x80, a));
	if (a) { v->nruns = parse_runs(a, &v->runs); v->mftalloc = g64(a + 0x28); v->mftinit = g64(a + 0x38); }
	free(r);
	return a ? 1 : fail(1392); /* ERROR_FILE_CORRUPT */
}
static i64 vol_nrec(vol_t *v) { return v->mftinit / v->recsz; }
/* raw record n with fixups applied; returns 1 if it has a valid FILE header */
static int read_rec(vol_t *v, i64 n, u8 *buf)
{
	return read_stream(v, v->runs, v->nruns, n * v->recsz, buf, v->recsz) && apply_fixup(buf, v->recsz);
}
/* call cb for every record of the MFT (fixups applied; rec NULL if unreadable/invalid) */
static void mft_scan(vol_t *v, int (*cb)(void *, i64, u8 *), void *ctx)
{
	enum { CH = 64 };
	i64 n = vol_nrec(v); u8 *buf = malloc((size_t)CH * v->recsz);
	for (i64 i = 0; i < n; i += CH) {
		i64 k = n - i < CH ? n - i : CH;
		int ok = read_stream(v, v->runs, v->nruns, i * v->recsz, buf, k * v->recsz);
		for (i64 j = 0; j < k; j++) {
			u8 *r = buf + j * v->recsz;
			if (cb(ctx, i + j, ok && apply_fixup(r, v->recsz) ? r : NULL)) { free(buf); return; }
		}
	}
	free(buf);
}

/* a file's state, as the journal compares it */
typedef struct {
	u16 seq, flags; u64 parent; i64 crt, mt, ct, size; u32 attr, secid; u16 nlen; u16 name[255];
} finfo;
/* fill f from a record; returns 1 for a user-visible file or directory */
static int rec_info(u8 *r, u32 recsz, i64 n, finfo *f)
{
	memset(f, 0, sizeof *f);
	if (!r || !(g16(r + 0x16) & 1) || g64(r + 0x20) || n < 16) return 0;
	f->seq = g16(r + 0x10); f->flags = g16(r + 0x16);
	u8 *a, *x; u32 l;
	if ((a = find_attr(r, recsz, 0x10, NULL)) && !a[8]) {
		x = res_value(a, &l);
		f->crt = g64(x); f->mt = g64(x + 8); f->ct = g64(x + 16); f->attr = g32(x + 32);
		if (l >= 0x38) f->secid = g32(x + 0x34);
	}
	if (f->flags & 2) f->attr |= 0x10; /* FILE_ATTRIBUTE_DIRECTORY */
	for (a = NULL; (a = find_attr(r, recsz, 0x30, a)) && !a[8];) {
		x = res_value(a, NULL);
		if (x[0x41] == 2 && f->nlen) continue;                 /* prefer a non-DOS name */
		f->parent = g64(x); f->nlen = x[0x40]; memcpy(f->name, x + 0x42, f->nlen * 2);
		if (x[0x41] != 2) break;
	}
	for (a = NULL; (a = find_attr(r, recsz, 0x80, a));)
		if (!a[9]) { f->size = a[8] ? (i64)g64(a + 0x30) : g32(a + 0x10); break; }
	return f->nlen && (f->parent & 0xFFFFFFFFFFFFull) != 11; /* $Extend's children are metadata */
}

/* image path for drive letter c, from NTFS_IMAGE_<C> */
static const char *image_for(char c)
{
	char var[] = "NTFS_IMAGE_X";
	if (c >= 'a' && c <= 'z') c -= 32;
	if (c < 'A' || c > 'Z') return NULL;
	var[11] = c;
	const char *p = getenv(var);
	return p && *p ? p : NULL;
}

/* ---------------- USN change journal (sidecar files) ---------------- */
#define JHDR 64 /* header: magic, journal id, max size, alloc delta, volume serial, image mtime(s,ns), size */
#define JMAGIC 0x4A4E5355u
typedef struct { u32 magic; u32 pad; u64 id, maxsize, delta, serial; i64 mt_s, mt_ns, isz; } jhdr;

static i64 filetime_now(void)
{
	struct timespec t; clock_gettime(CLOCK_REALTIME, &t);
	return (i64)t.tv_sec * 10000000 + t.tv_nsec / 100 + 116444736000000000LL;
}
static char *jpath(const char *img, const char *ext)
{
	char *p = malloc(strlen(img) + 16); sprintf(p, "%s.usnjrnl%s", img, ext); return p;
}
/* queue one USN_RECORD_V2 for record n (its Usn is set when the queue is written) */
typedef struct { u8 *b; size_t n; } queue_t;
static void usn_add(queue_t *q, i64 n, const finfo *f, u32 reason, i64 ts)
{
	u32 len = (60 + f->nlen * 2 + 7) & ~7u;
	u8 *b = (q->b = realloc(q->b, q->n + len)) + q->n;
	memset(b, 0, len); q->n += len;
	p32(b, len); p16(b + 4, 2); p16(b + 6, 0);
	p64(b + 8, (u64)n | (u64)f->seq << 48); p64(b + 16, f->parent);
	p64(b + 32, ts); p32(b + 40, reason); p32(b + 44, 0); p32(b + 48, f->secid); p32(b + 52, f->attr);
	p16(b + 56, f->nlen * 2); p16(b + 58, 60); memcpy(b + 60, f->name, f->nlen * 2);
}
/* append the queue to the journal: each record's Usn is its offset in the journal stream */
static void usn_flush(int jfd, i64 *next, queue_t *q)
{
	for (size_t o = 0; o < q->n; o += g32(q->b + o)) p64(q->b + o + 24, *next + o);
	if (q->n && pwrite(jfd, q->b, q->n, JHDR + *next) == (ssize_t)q->n) *next += q->n;
	free(q->b); q->b = NULL; q->n = 0;
}

/* reverse the order of the queued records */
static void usn_reverse(queue_t *q)
{
	u8 *r = malloc(q->n ? q->n : 1);
	for (size_t o = 0, e = q->n; o < q->n; o += g32(q->b + o)) { e -= g32(q->b + o); memcpy(r + e, q->b + o, g32(q->b + o)); }
	free(q->b); q->b = r;
}

typedef struct { finfo *old; i64 nold; int emit, snapfd; vol_t *v; queue_t dels, rest; } scan_ctx;
static void snap_write(int fd, i64 n, const finfo *f)
{
	u8 b[8 + sizeof *f];
	size_t l = offsetof(finfo, name) + f->nlen * 2;
	p64(b, n); memcpy(b + 8, f, l);
	if (write(fd, b, 8 + l) != (ssize_t)(8 + l)) { /* snapshot stays incomplete; next scan re-reports */ }
}
#define CLOSE_R 0x80000000u
static int scan_cb(void *vc, i64 n, u8 *r)
{
	scan_ctx *c = vc; finfo nf, *of = n < c->nold ? &c->old[n] : NULL;
	int now = rec_info(r, c->v->recsz, n, &nf), was = of && of->nlen;
	i64 ts = now && nf.ct ? nf.ct : filetime_now();
	if (c->emit) {   /* deletions first, then creations and changes */
		if (was && (!now || nf.seq != of->seq)) usn_add(&c->dels, n, of, 0x200 | CLOSE_R, filetime_now());
		if (now && (!was || nf.seq != of->seq)) usn_add(&c->rest, n, &nf, 0x100 | (nf.size ? 2 : 0) | CLOSE_R, ts);
		if (now && was && nf.seq == of->seq) {
			u32 rs = 0;
			int ren = nf.parent != of->parent || nf.nlen != of->nlen || memcmp(nf.name, of->name, nf.nlen * 2);
			if (!(nf.flags & 2)) {
				if (nf.size > of->size) rs |= 0x2;            /* DATA_EXTEND */
				else if (nf.size < of->size) rs |= 0x4;       /* DATA_TRUNCATION */
				else if (nf.mt != of->mt) rs |= 0x1;          /* DATA_OVERWRITE */
			}
			if (nf.attr != of->attr || nf.crt != of->crt) rs |= 0x8000; /* BASIC_INFO_CHANGE */
			if (nf.secid != of->secid) rs |= 0x800;          /* SECURITY_CHANGE */
			if (ren) { usn_add(&c->rest, n, of, 0x1000, ts); rs |= 0x2000; }
			if (rs) usn_add(&c->rest, n, &nf, rs | CLOSE_R, ts);
		}
	}
	if (now) snap_write(c->snapfd, n, &nf);
	return 0;
}
/* compare the MFT with the snapshot, append records, rewrite the snapshot */
static void journal_update(vol_t *v, const char *img, int jfd, jhdr *h, int force)
{
	struct stat st;
	if (fstat(v->fd, &st) || (!force && st.st_mtim.tv_sec == h->mt_s && st.st_mtim.tv_nsec == h->mt_ns && st.st_size == h->isz)) return;
	char *sp = jpath(img, ".snap"), *tp = jpath(img, ".snap.tmp");
	scan_ctx c = { NULL, 0, !force, -1, v, { NULL, 0 }, { NULL, 0 } };
	struct stat js; fstat(jfd, &js);
	i64 next = js.st_size - JHDR;
	int fd = open(sp, O_RDONLY);
	if (fd >= 0 && !force) {
		u8 b[8 + sizeof(finfo)];
		for (;;) {
			if (read(fd, b, 8 + offsetof(finfo, name)) != 8 + (ssize_t)offsetof(finfo, name)) break;
			i64 n = g64(b); finfo f; memset(&f, 0, sizeof f); memcpy(&f, b + 8, offsetof(finfo, name));
			if (n < 0 || n > (1 << 30) || f.nlen > 255 || read(fd, f.name, f.nlen * 2) != f.nlen * 2) break;
			if (n >= c.nold) { i64 k = n * 2 + 64; c.old = realloc(c.old, k * sizeof(finfo)); memset(c.old + c.nold, 0, (k - c.nold) * sizeof(finfo)); c.nold = k; }
			c.old[n] = f;
		}
	}
	if (fd >= 0) close(fd);
	c.snapfd = open(tp, O_WRONLY | O_CREAT | O_TRUNC, 0644);
	if (c.snapfd >= 0) {
		mft_scan(v, scan_cb, &c);
		usn_reverse(&c.dels);   /* NTFS deletes a folder's children before the folder */
		usn_flush(jfd, &next, &c.dels); usn_flush(jfd, &next, &c.rest);
		close(c.snapfd);
		rename(tp, sp);
		h->mt_s = st.st_mtim.tv_sec; h->mt_ns = st.st_mtim.tv_nsec; h->isz = st.st_size;
		pwrite(jfd, h, sizeof *h, 0);
	}
	free(c.old); free(sp); free(tp);
}
/* open the journal (create it if asked); returns fd (locked) or -1 with error set */
static int journal_open(vol_t *v, const char *img, jhdr *h, const u8 *create)
{
	char *p = jpath(img, "");
	int fd = open(p, O_RDWR | (create ? O_CREAT : 0), 0644);
	free(p);
	if (fd < 0) return create ? (fail(win_err(errno)), -1) : (fail(1179), -1); /* ERROR_JOURNAL_NOT_ACTIVE */
	flock(fd, LOCK_EX);
	int valid = pread(fd, h, sizeof *h, 0) == sizeof *h && h->magic == JMAGIC && h->serial == v->serial;
	if (!valid && !create) { flock(fd, LOCK_UN); close(fd); return fail(1179), -1; }
	if (!valid) {   /* new journal (or one left from another image): start empty from a snapshot */
		if (ftruncate(fd, JHDR)) {}
		memset(h, 0, sizeof *h);
		h->magic = JMAGIC; h->id = (u64)filetime_now(); h->serial = v->serial;
		h->maxsize = g64(create) ? g64(create) : 32 << 20; h->delta = g64(create + 8) ? g64(create + 8) : 8 << 20;
		pwrite(fd, h, sizeof *h, 0);
		journal_update(v, img, fd, h, 1);
	} else if (create) {
		if (g64(create)) h->maxsize = g64(create);
		if (g64(create + 8)) h->delta = g64(create + 8);
		pwrite(fd, h, sizeof *h, 0);
	}
	if (!create) journal_update(v, img, fd, h, 0);
	return fd;
}
static void journal_close(int fd) { flock(fd, LOCK_UN); close(fd); }

/* FSCTL_READ_USN_JOURNAL: copy records with Usn >= StartUsn that match the reason mask */
static int journal_read(int jfd, const u8 *in, u8 *out, u32 outsz, u32 *ret)
{
	i64 usn = g64(in); u32 mask = g32(in + 8), onclose = g32(in + 12);
	struct stat st; fstat(jfd, &st);
	i64 next = st.st_size - JHDR, o = 8;
	if (usn < 0 || usn > next) return fail(87); /* FirstUsn is 0: nothing is ever purged */
	u8 hdr[60 + 512];
	i64 u = 0; /* first record boundary >= StartUsn (a record holds its own Usn at +24) */
	if (usn < next && pread(jfd, hdr, 32, JHDR + usn) == 32 && (i64)g64(hdr + 24) == usn) u = usn;
	while (u < usn && pread(jfd, hdr, 4, JHDR + u) == 4 && g32(hdr)) u += g32(hdr);
	while (u < next) {
		if (pread(jfd, hdr, 60, JHDR + u) != 60) break;
		u32 len = g32(hdr), rs = g32(hdr + 40);
		if (len < 60 || len > sizeof hdr) break;
		if ((rs & mask) && (!onclose || (rs & CLOSE_R))) {
			if (o + len > outsz) { if (o == 8) return fail(122); break; } /* ERROR_INSUFFICIENT_BUFFER */
			if (pread(jfd, out + o, len, JHDR + u) != len) break;
			o += len;
		}
		u += len;
	}
	p64(out, u);
	*ret = (u32)o;
	return 1;
}

/* ---- DeviceIoControl ---- */
#define FSCTL_GET_NTFS_VOLUME_DATA 0x90064
#define FSCTL_GET_NTFS_FILE_RECORD 0x90068
#define FSCTL_CREATE_USN_JOURNAL   0x900E7
#define FSCTL_READ_USN_JOURNAL     0x900BB
#define FSCTL_QUERY_USN_JOURNAL    0x900F4

static i64 free_clusters(vol_t *v)
{
	u8 *r = malloc(v->recsz), *a = NULL; i64 fr = 0;
	if (read_rec(v, 6, r)) for (a = find_attr(r, v->recsz, 0x80, NULL); a && a[9]; a = find_attr(r, v->recsz, 0x80, a));
	if (a) {
		run_t *rn; int n = a[8] ? parse_runs(a, &rn) : 0; i64 len = (v->clusters + 7) / 8;
		u8 *bm = calloc(1, len);
		if (a[8] ? read_stream(v, rn, n, 0, bm, len) : (memcpy(bm, res_value(a, NULL), g32(a + 0x10) < len ? g32(a + 0x10) : len), 1))
			for (i64 i = 0; i < v->clusters; i++) fr += !(bm[i >> 3] >> (i & 7) & 1);
		if (a[8]) free(rn);
		free(bm);
	}
	free(r);
	return fr;
}

API int DeviceIoControl(void *h, u32 code, void *in, u32 insz, void *out, u32 outsz, u32 *ret, void *ovl)
{
	u32 dummy; if (!ret) ret = &dummy;
	*ret = 0; (void)ovl;
	hobj *o = hget(h, 0); vol_t v; int ok = 0, jfd; jhdr jh;
	if (!o) return 0;
	if (o->type != H_VOL) return fail(1); /* ERROR_INVALID_FUNCTION */
	if (!vol_load(o->fd, &v)) return 0;
	u8 *b = out;
	switch (code) {
	case FSCTL_GET_NTFS_VOLUME_DATA:
		if (outsz < 96) { fail(122); break; }
		memset(b, 0, 96);
		p64(b, v.serial); p64(b + 8, v.sectors); p64(b + 16, v.clusters); p64(b + 24, free_clusters(&v));
		p32(b + 40, v.bps); p32(b + 44, v.bpc); p32(b + 48, v.recsz); p32(b + 52, v.recsz >= v.bpc ? v.recsz / v.bpc : 0);
		p64(b + 56, v.mftinit); p64(b + 64, v.mftlcn); p64(b + 72, v.mirrlcn);
		{ i64 zs = v.mftlcn + (v.mftalloc + v.bpc - 1) / v.bpc, ze = zs + v.clusters / 8;
		  p64(b + 80, zs); p64(b + 88, ze < v.clusters ? ze : v.clusters); }
		*ret = 96; ok = 1; break;
	case FSCTL_GET_NTFS_FILE_RECORD: {
		if (!in || insz < 8) { fail(87); break; }
		if (outsz < 12 + v.recsz) { fail(122); break; }
		i64 n = (i64)(g64(in) & 0xFFFFFFFFFFFFull), max = vol_nrec(&v) - 1;
		if (n > max) n = max;
		for (; n >= 0; n--) if (read_rec(&v, n, b + 12) && (g16(b + 12 + 0x16) & 1)) break; /* nearest lower in use */
		if (n < 0) { fail(1392); break; }
		p64(b, n); p32(b + 8, v.recsz);
		*ret = 12 + v.recsz; ok = 1; break;
	}
	case FSCTL_CREATE_USN_JOURNAL:
		if (!in || insz < 16) { fail(87); break; }
		if ((jfd = journal_open(&v, o->path, &jh, in)) < 0) break;
		journal_close(jfd); ok = 1; break;
	case FSCTL_QUERY_USN_JOURNAL:
		if (outsz < 56) { fail(122); break; }
		if ((jfd = journal_open(&v, o->path, &jh, NULL)) < 0) break;
		{ struct stat st; fstat(jfd, &st);
		  p64(b, jh.id); p64(b + 8, 0); p64(b + 16, st.st_size - JHDR); p64(b + 24, 0);
		  p64(b + 32, 0x7FFFFFFFFFFF0000LL); p64(b + 40, jh.maxsize); p64(b + 48, jh.delta); }
		journal_close(jfd); *ret = 56; ok = 1; break;
	case FSCTL_READ_USN_JOURNAL:
		if (!in || insz < 40) { fail(87); break; }
		if (outsz < 8) { fail(122); break; }
		if ((jfd = journal_open(&v, o->path, &jh, NULL)) < 0) break;
		if (g64((u8 *)in + 32) != jh.id) fail(87);
		else ok = journal_read(jfd, in, b, outsz, ret);
		journal_close(jfd); break;
	default: fail(1); /* ERROR_INVALID_FUNCTION */
	}
	vol_free(&v);
	if (ok) set_err(0);
	return ok;
}

/* ---- CreateFile / ReadFile / SetFilePointer(Ex) / CloseHandle ---- */
#define INVALID_HANDLE ((void *)(intptr_t)-1)
static void *create_file(const char *p, u32 access, u32 disp)
{
	hobj *o = calloc(1, sizeof *o);
	if (!strncmp(p, "\\\\.\\", 4) && p[4] && p[5] == ':' && !p[6]) {   /* \\.\X: -> NTFS image */
		const char *img = image_for(p[4]);
		if (!img || (o->fd = open(img, O_RDONLY)) < 0) { free(o); set_err(2); return INVALID_HANDLE; }
		o->type = H_VOL; o->path = strdup(img);
	} else {   /* an ordinary file: backslashes become slashes */
		static const int fl[] = { 0, O_CREAT | O_EXCL, O_CREAT | O_TRUNC, 0, O_CREAT, O_TRUNC };
		char *q = strdup(p);
		for (char *s = q; *s; s++) if (*s == '\\') *s = '/';
		int m = (access & 0x40000000) ? ((access & 0x80000000) ? O_RDWR : O_WRONLY) : O_RDONLY;
		o->fd = open(q, m | (disp <= 5 ? fl[disp] : 0), 0644);
		free(q);
		if (o->fd < 0) { set_err(win_err(errno)); free(o); return INVALID_HANDLE; }
		o->type = H_FILE;
	}
	set_err(0);
	return hnew(o);
}
API void *CreateFileW(const u16 *n, u32 acc, u32 sh, void *sa, u32 disp, u32 fl, void *tpl)
{ char *p = u16to8(n); void *h = create_file(p, acc, disp); free(p); return h; }

API int ReadFile(void *h, void *buf, u32 n, u32 *got, void *ovl)
{
	hobj *o = hget(h, 0); if (got) *got = 0;
	if (!o || o->type == H_MAP) return o ? fail(6) : 0;
	if (o->type == H_VOL && (o->pos % 512 || n % 512)) return fail(87); /* sector alignment */
	ssize_t r = pread(o->fd, buf, n, o->pos);
	if (r < 0) return fail(win_err(errno));
	o->pos += r; if (got) *got = (u32)r;
	set_err(0); return 1;
}
API int SetFilePointerEx(void *h, i64 dist, i64 *newpos, u32 method)
{
	hobj *o = hget(h, 0);
	if (!o || o->type == H_MAP) return o ? fail(6) : 0;
	struct stat st; fstat(o->fd, &st);
	i64 base = method == 0 ? 0 : method == 1 ? o->pos : method == 2 ? st.st_size : -1;
	if (base < 0) return fail(87);
	if (base + dist < 0) return fail(131); /* ERROR_NEGATIVE_SEEK */
	o->pos = base + dist; if (newpos) *newpos = o->pos;
	set_err(0); return 1;
}

/* ======================= shared memory ======================= */
typedef struct { void *addr; size_t size; } view_t;
static view_t *views; static int nviews;

static char *shm_name(const char *w)
{
	if (!strncmp(w, "Global\\", 7)) w += 7; else if (!strncmp(w, "Local\\", 6)) w += 6;
	char *s = malloc(strlen(w) + 2); s[0] = '/'; strcpy(s + 1, w);
	for (char *p = s + 1; *p; p++) if (*p == '/' || *p == '\\') *p = '_';
	return s;
}
/* the handle keeps only the name (the project never closes opened handles; no fd is held) */
static void *create_mapping(void *hf, u32 prot, u32 hi, u32 lo, const char *name)
{
	u64 size = (u64)hi << 32 | lo;
	if (hf != INVALID_HANDLE) return fail(50), NULL; /* only pagefile-backed sections: ERROR_NOT_SUPPORTED */
	if (!name || !*name || !size) return fail(87), NULL;
	char *s = shm_name(name); int creator = 1;
	int fd = shm_open(s, O_RDWR | O_CREAT | O_EXCL, 0666);
	if (fd < 0 && errno == EEXIST) { creator = 0; fd = shm_open(s, O_RDWR, 0666); }
	struct stat st;
	if (fd < 0 || fstat(fd, &st) || ((u64)st.st_size < size && ftruncate(fd, size))) {
		set_err(win_err(errno)); if (fd >= 0) close(fd); if (creator) shm_unlink(s); free(s); return NULL;
	}
	close(fd);
	hobj *o = calloc(1, sizeof *o);
	o->type = H_MAP; o->fd = -1; o->path = s; o->creator = creator; o->size = size;
	void *h = hnew(o);
	set_err(creator ? 0 : 183); /* ERROR_ALREADY_EXISTS */
	return h;
}
static void *open_mapping(const char *name)
{
	if (!name || !*name) return fail(87), NULL;
	char *s = shm_name(name); struct stat st;
	int fd = shm_open(s, O_RDONLY, 0);
	if (fd < 0 || fstat(fd, &st)) { set_err(fd < 0 && errno != ENOENT ? win_err(errno) : 2); if (fd >= 0) close(fd); free(s); return NULL; }
	close(fd);
	hobj *o = calloc(1, sizeof *o);
	o->type = H_MAP; o->fd = -1; o->path = s; o->size = st.st_size;
	set_err(0);
	return hnew(o);
}
API void *CreateFileMapping(void *f, void *sa, u32 p, u32 hi, u32 lo, const char *n)
{ char *s = n ? any_to8(n) : NULL; void *h = create_mapping(f, p, hi, lo, s); u32 e = last_err; free(s); set_err(e); return h; }
API void *OpenFileMapping(u32 acc, int inh, const char *n)
{ char *s = n ? any_to8(n) : NULL; void *h = open_mapping(s); u32 e = last_err; free(s); set_err(e); return h; }

API void *MapViewOfFile(void *h, u32 acc, u32 ohi, u32 olo, u32 n)
{
	hobj *o = hget(h, H_MAP); if (!o) return NULL;
	int rw = (acc & 0x2) != 0; /* FILE_MAP_WRITE (also in FILE_MAP_ALL_ACCESS) */
	int fd = shm_open(o->path, rw ? O_RDWR : O_RDONLY, 0); struct stat st;
	if (fd < 0 || fstat(fd, &st)) { set_err(fd < 0 ? 2 : win_err(errno)); if (fd >= 0) close(fd); return NULL; }
	u64 off = (u64)ohi << 32 | olo, size = n ? n : (u64)st.st_size - off;
	if (off >= (u64)st.st_size || off + size > (u64)st.st_size) { close(fd); return fail(8), NULL; } /* ERROR_NOT_ENOUGH_MEMORY */
	void *a = mmap(NULL, size, PROT_READ | (rw ? PROT_WRITE : 0), MAP_SHARED, fd, off);
	close(fd);
	if (a == MAP_FAILED) return set_err(win_err(errno)), NULL;
	pthread_mutex_lock(&hmx);
	views = realloc(views, (nviews + 1) * sizeof *views); views[nviews++] = (view_t){ a, size };
	pthread_mutex_unlock(&hmx);
	set_err(0);
	return a;
}
API int UnmapViewOfFile(void *a)
{
	int i, ok = 0;
	pthread_mutex_lock(&hmx);
	for (i = 0; i < nviews && views[i].addr != a; i++);
	if (i < nviews) { ok = !munmap(a, views[i].size); views[i] = views[--nviews]; }
	pthread_mutex_unlock(&hmx);
	return ok ? (set_err(0), 1) : fail(487); /* ERROR_INVALID_ADDRESS */
}

API int CloseHandle(void *h)
{
	hobj *o = hget(h, 0); if (!o) return 0;
	pthread_mutex_lock(&hmx);
	htab[(intptr_t)h / 4 - 1] = NULL;
	pthread_mutex_unlock(&hmx);
	if (o->fd >= 0) close(o->fd);
	if (o->type == H_MAP && o->creator) shm_unlink(o->path); /* approximation: the creator's close removes the name */
	free(o->path); free(o);
	set_err(0); return 1;
}

/* process exit closes the handles, as on Windows: remove the names this process created */
__attribute__((destructor)) static void close_all(void)
{
	for (int i = 0; i < hcap; i++) if (htab[i] && htab[i]->type == H_MAP && htab[i]->creator) shm_unlink(htab[i]->path);
}

/* MEMORY_BASIC_INFORMATION for a view; also accepts the address of a variable holding a view's
 * address (the project's import passes "ref IntPtr"); other addresses from /proc/self/maps */
API size_t VirtualQuery(void *addr, void *mbi, size_t len)
{
	uintptr_t a = (uintptr_t)addr, base = 0, end = 0; int i;
	long pg = sysconf(_SC_PAGESIZE); unsigned char vec;
	if (len < 48 || !mbi) return fail(24), 0; /* ERROR_BAD_LENGTH */
	pthread_mutex_lock(&hmx);
	for (i = 0; i < nviews && !(a >= (uintptr_t)views[i].addr && a < (uintptr_t)views[i].addr + views[i].size); i++);
	if (i == nviews && a && !(a & 7) && !mincore((void *)(a & ~(pg - 1)), 1, &vec))
		for (i = 0; i < nviews && *(void **)addr != views[i].addr; i++);
	if (i < nviews) { base = (uintptr_t)views[i].addr; end = base + ((views[i].size + pg - 1) & ~(pg - 1)); }
	pthread_mutex_unlock(&hmx);
	if (!end) {
		FILE *f = fopen("/proc/self/maps", "r"); unsigned long s, e; char line[512];
		while (f && fgets(line, sizeof line, f)) if (sscanf(line, "%lx-%lx", &s, &e) == 2 && a >= s && a < e) { base = s; end = e; break; }
		if (f) fclose(f);
		if (!end) return fail(87), 0;
	}
	u8 *m = mbi; memset(m, 0, 48);
	p64(m, base); p64(m + 8, base); p32(m + 16, 4); p64(m + 24, end - base);
	p32(m + 32, 0x1000); p32(m + 36, 4); p32(m + 40, i < nviews ? 0x40000 : 0x20000); /* MEM_COMMIT, RW, MAPPED/PRIVATE */
	set_err(0);
	return 48;
}

/* ======================= paths and volumes ======================= */
/* find, under directory 'dir', the entry named comp (any namespace, ASCII case-insensitive) */
typedef struct { i64 dir; const u16 *comp; size_t clen; i64 found; u16 name[256]; int nlen; u32 recsz; } look_ctx;
static int look_cb(void *vc, i64 n, u8 *r)
{
	look_ctx *c = vc; u8 *a; int hit = 0, ll = 0; u16 ln[256];
	if (!r || !(g16(r + 0x16) & 1) || g64(r + 0x20)) return 0;
	for (a = NULL; (a = find_attr(r, c->recsz, 0x30, a)) && !a[8];) {
		u8 *x = res_value(a, NULL); size_t l = x[0x40], i;
		if ((i64)(g64(x) & 0xFFFFFFFFFFFFull) != c->dir) continue;
		if (x[0x41] != 2) { ll = l; memcpy(ln, x + 0x42, l * 2); }
		if (l != c->clen) continue;
		for (i = 0; i < l; i++) { u16 p = g16(x + 0x42 + 2 * i), q = c->comp[i];
			if ((p < 128 ? toupper(p) : p) != (q < 128 ? toupper(q) : q)) break; }
		if (i == l) hit = 1;
	}
	if (hit) { c->found = n; c->nlen = ll; memcpy(c->name, ln, ll * 2); return 1; }
	return 0;
}
/* long form of a path "X:\a\b" on an NTFS image; returns malloc'ed UTF-16 or NULL (error set) */
static u16 *image_long_path(const char *img, const u16 *p)
{
	int fd = open(img, O_RDONLY); vol_t v;
	if (fd < 0) return fail(3), NULL;
	if (!vol_load(fd, &v)) { close(fd); return NULL; }
	size_t n = 0; while (p[n]) n++;
	u16 *out = malloc((n + 2) * 2 + 512 * 2); size_t o = 3;
	memcpy(out, p, 6);
	look_ctx c = { 5, NULL, 0, 0, {0}, 0, v.recsz };
	for (size_t i = 3; i < n;) {
		size_t j = i; while (j < n && p[j] != '\\' && p[j] != '/') j++;
		if (j > i) {
			c.comp = p + i; c.clen = j - i; c.found = -1; c.nlen = 0;
			mft_scan(&v, look_cb, &c);
			if (c.found < 0) { free(out); out = NULL; fail(j < n ? 3 : 2); break; }
			if (!c.nlen) { c.nlen = c.clen; memcpy(c.name, c.comp, c.clen * 2); }
			out = realloc(out, (o + c.nlen + n - j + 2) * 2);
			memcpy(out + o, c.name, c.nlen * 2); o += c.nlen; c.dir = c.found;
		}
		if (j < n) out[o++] = p[j];
		i = j + 1;
	}
	if (out) out[o] = 0;
	vol_free(&v); close(fd);
	return out;
}
API u32 GetLongPathNameW(const u16 *s, u16 *out, u32 cch)
{
	if (!s) return fail(87);
	size_t n; u16 *res;
	const char *img = s[0] < 128 && s[1] == ':' && (s[2] == '\\' || s[2] == '/') ? image_for((char)s[0]) : NULL;
	if (img) { if (!(res = image_long_path(img, s))) return 0; }
	else {
		char *p = u16to8(s); struct stat st;
		for (char *q = p; *q; q++) if (*q == '\\') *q = '/';
		int ok = !stat(p, &st); int e = errno; free(p);
		if (!ok) return fail(win_err(e));
		for (n = 0; s[n]; n++);
		res = malloc((n + 1) * 2); memcpy(res, s, (n + 1) * 2);
	}
	for (n = 0; res[n]; n++);
	if (n + 1 > cch || !out) { free(res); set_err(0); return (u32)n + 1; }
	memcpy(out, res, (n + 1) * 2); free(res);
	set_err(0); return (u32)n;
}

/* drive letter of a root path "X:\" (also "X:", "\\.\X:\", "\\?\X:\"), or 0 */
static char root_letter(const char *p)
{
	if ((!strncmp(p, "\\\\.\\", 4) || !strncmp(p, "\\\\?\\", 4))) p += 4;
	return p[0] && p[1] == ':' && (!p[2] || ((p[2] == '\\' || p[2] == '/') && !p[3])) ? p[0] : 0;
}
/* fills volume name (UTF-16, from $Volume's $VOLUME_NAME) and returns the 64-bit serial */
static int image_volume(const char *img, u64 *serial, u16 *vname, size_t vcap)
{
	int fd = open(img, O_RDONLY); vol_t v;
	if (fd < 0) return fail(3);
	if (!vol_load(fd, &v)) { close(fd); return 0; }
	*serial = v.serial;
	u8 *r = malloc(v.recsz), *a; u32 l = 0;
	if (vcap) vname[0] = 0;
	if (read_rec(&v, 3, r) && (a = find_attr(r, v.recsz, 0x60, NULL)) && !a[8]) {
		u8 *x = res_value(a, &l); l /= 2;
		if (l >= vcap) l = vcap ? vcap - 1 : 0;
		for (u32 i = 0; i < l; i++) vname[i] = g16(x + 2 * i);
		if (vcap) vname[l] = 0;
	}
	free(r); vol_free(&v); close(fd);
	return 1;
}
static int get_volume_info(const char *root, u16 *vn, u32 vns, u32 *ser, u32 *maxc, u32 *flags, u16 *fs, u32 fss)
{
	char c = root ? root_letter(root) : 0; const char *img = c ? image_for(c) : NULL; u64 s;
	u16 tmp[1];
	if (!img) return fail(3); /* ERROR_PATH_NOT_FOUND */
	if (!image_volume(img, &s, vn ? vn : tmp, vn ? vns : 0)) return 0;
	if (fs && fss < 5) return fail(122);
	if (ser) *ser = (u32)s;
	if (maxc) *maxc = 255;
	/* case-sensitive search, preserved names, unicode, ACLs, compression, quotas, sparse, reparse
	 * points, object ids, encryption, named streams, hard links, extended attributes, USN journal */
	if (flags) *flags = 0x02C700FF;
	if (fs) u8to16("NTFS", fs, fss);
	set_err(0); return 1;
}
API int GetVolumeInformationW(const u16 *root, u16 *vn, u32 vns, u32 *ser, u32 *maxc, u32 *flags, u16 *fs, u32 fss)
{ char *r = root ? u16to8(root) : NULL; int ok = get_volume_info(r, vn, vns, ser, maxc, flags, fs, fss); u32 e = last_err; free(r); set_err(e); return ok; }

