/*
 * Stand-in for user32.dll (Windows) under Mono on Linux.
 *  - RegisterWindowMessageW: one id in 0xC000..0xFFFF per name (case-insensitive, like
 *    Windows atoms), the same in every process: a hash of the name.
 *  - FindWindowExW: a top-level X11 window found by its title (_NET_WM_NAME or WM_NAME);
 *    the HWND is its client child, the X window that Mono's Form.Handle is (the titled window
 *    itself if it has no child). libX11 is loaded at run time (dlopen), so the library builds
 *    without X headers. No DISPLAY / no libX11 -> NULL with ERROR_INVALID_WINDOW_HANDLE.
 *  - PostMessageW: any message, with its wParam and lParam, becomes the ClientMessage that
 *    Mono's X11 WinForms driver takes as a posted message (_SWF_PostMessageAtom: l[0] = HWND,
 *    l[1] = message, l[2] = wParam, l[3] = lParam), sent to that X window; it then reaches the
 *    window's WndProc. A window that does not exist -> ERROR_INVALID_WINDOW_HANDLE.
 * Errors go through the kernel32 stand-in's SetLastError (errno + GetLastError).
 */
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define API __attribute__((visibility("default")))
typedef uint16_t u16; typedef uint32_t u32;
extern void SetLastError(u32 e);       /* from libkernel32.so */
static int fail(u32 e) { SetLastError(e); return 0; }

extern char *u16to8(const u16 *s);   /* from libkernel32.so */

/* ---- RegisterWindowMessage: FNV-1a of the upper-cased UTF-8 name into 0xC000..0xFFFF ---- */
static u32 reg_msg(const char *s)
{
	if (!s || !*s) return fail(87);
	u32 h = 2166136261u;
	for (; *s; s++) { unsigned char c = *s; if (c >= 'a' && c <= 'z') c -= 32; h = (h ^ c) * 16777619u; }
	SetLastError(0);
	return 0xC000 + (h ^ h >> 16) % 0x4000;
}
API u32 RegisterWindowMessageW(const u16 *s) { char *p = s ? u16to8(s) : NULL; u32 r = reg_msg(p); free(p); return r; }

/* ---- minimal Xlib, bound at run time ---- */
typedef unsigned long XID;
typedef struct { int type; unsigned long serial; int send_event; void *display; XID window, message_type; int format; long l[5]; } XClientMessageEvent;
typedef union { int type; XClientMessageEvent c; long pad[24]; } XEvent;
typedef struct { int type; void *display; XID resourceid; unsigned long serial; unsigned char error_code, request_code, minor_code; } XErrorEvent;
typedef int (*XErrH)(void *, XErrorEvent *);
static struct {
	void *(*OpenDisplay)(const char *); XID (*DefaultRootWindow)(void *); XID (*InternAtom)(void *, const char *, int);
	int (*QueryTree)(void *, XID, XID *, XID *, XID **, unsigned *);
	int (*GetWindowProperty)(void *, XID, XID, long, long, int, XID, XID *, int *, unsigned long *, unsigned long *, unsigned char **);
	int (*Free)(void *); int (*SendEvent)(void *, XID, int, long, XEvent *); int (*Sync)(void *, int);
	XErrH (*SetErrorHandler)(XErrH);
} X;
static void *dpy;
static int x_error;
static pthread_mutex_t xmx = PTHREAD_MUTEX_INITIALIZER;
static int on_x_error(void *d, XErrorEvent *e) { (void)d; x_error = e->error_code; return 0; }

/* opens (once) our own connection to $DISPLAY; returns 0 if there is none */
static int x_open(void)
{
	static int tried;
	if (dpy || tried) return dpy != NULL;
	tried = 1;
	void *l = getenv("DISPLAY") ? dlopen("libX11.so.6", RTLD_NOW | RTLD_LOCAL) : NULL;
	if (!l) return 0;
	const char *names[] = { "XOpenDisplay", "XDefaultRootWindow", "XInternAtom", "XQueryTree", "XGetWindowProperty",
	                        "XFree", "XSendEvent", "XSync", "XSetErrorHandler" };
	void **f = (void **)&X;
	for (unsigned i = 0; i < sizeof names / sizeof *names; i++) if (!(f[i] = dlsym(l, names[i]))) return 0;
	dpy = X.OpenDisplay(NULL);
	return dpy != NULL;
}
/* window title as UTF-8 (malloc'ed) or NULL */
static char *x_title(XID w)
{
	XID props[2] = { X.InternAtom(dpy, "_NET_WM_NAME", 0), 39 /* XA_WM_NAME */ }, type;
	int fmt; unsigned long n, after; unsigned char *d = NULL;
	for (int i = 0; i < 2; i++)
		if (X.GetWindowProperty(dpy, w, props[i], 0, 1024, 0, 0, &type, &fmt, &n, &after, &d) == 0 && d) {
			if (fmt == 8 && n) { char *s = strndup((char *)d, n); X.Free(d); return s; }
			X.Free(d); d = NULL;
		}
	return NULL;
}
/* WM_CLASS "name\0class\0" match */
static int x_class_is(XID w, const char *cls)
{
	XID type; int fmt, ok = 0; unsigned long n, after; unsigned char *d = NULL;
	if (X.GetWindowProperty(dpy, w, 67 /* XA_WM_CLASS */, 0, 256, 0, 31 /* XA_STRING */, &type, &fmt, &n, &after, &d) == 0 && d) {
		size_t k = strnlen((char *)d, n);
		ok = !strcasecmp((char *)d, cls) || (k + 1 < n && !strcasecmp((char *)d + k + 1, cls));
		X.Free(d);
	}
	return ok;
}
/* depth-first over root's children and grandchildren (a window manager reparents clients into
 * frames); returns the first match found after 'after' (0 = from the start) */
static XID x_find(XID w, int depth, const char *cls, const char *title, XID after, int *passed)
{
	XID root, parent, *kids = NULL, hit = 0; unsigned n = 0;
	if (!X.QueryTree(dpy, w, &root, &parent, &kids, &n)) return 0;
	for (unsigned i = 0; i < n && !hit; i++) {
		char *t = x_title(kids[i]);
		int m = (!title || (t && !strcasecmp(t, title))) && (!cls || x_class_is(kids[i], cls)) && (t || cls);
		free(t);
		if (m && *passed) hit = kids[i];
		if (kids[i] == after) *passed = 1;
		if (!hit && depth > 1) hit = x_find(kids[i], depth - 1, cls, title, after, passed);
	}
	if (kids) X.Free(kids);
	return hit;
}
static void *find_window(void *parent, void *after, const char *cls, const char *title)
{
	XID hit = 0;
	pthread_mutex_lock(&xmx);
	if (x_open()) {
		XErrH old = X.SetErrorHandler(on_x_error);
		int passed = after == NULL; x_error = 0;
		XID top = parent ? (XID)parent : X.DefaultRootWindow(dpy);
		hit = x_find(top, parent ? 1 : 2, cls, title, (XID)after, &passed);
		XID root, up, *kids = NULL; unsigned n = 0;   /* Mono's Form.Handle: the client child */
		if (hit && X.QueryTree(dpy, hit, &root, &up, &kids, &n) && n) hit = kids[0];
		if (kids) X.Free(kids);
		X.Sync(dpy, 0);
		X.SetErrorHandler(old);
	}
	pthread_mutex_unlock(&xmx);
	if (!hit) return fail(1400), NULL; /* ERROR_INVALID_WINDOW_HANDLE (also "not found" here) */
	SetLastError(0);
	return (void *)hit;
}
/* a class given as an atom (MAKEINTATOM, < 0x10000) cannot be matched: treat it as "any" */
static int is_atom(const void *p) { return (uintptr_t)p < 0x10000; }
API void *FindWindowExW(void *parent, void *after, const u16 *cls, const u16 *title)
{
	char *c = cls && !is_atom(cls) ? u16to8(cls) : NULL, *t = title ? u16to8(title) : NULL;
	void *h = find_window(parent, after, c, t);
	free(c); free(t); return h;
}

/* ---- PostMessage: Mono's own posted-message ClientMessage (wParam, lParam: int, as clsWinAPI declares them) ---- */
static int post_message(void *hwnd, u32 msg, int32_t wp, int32_t lp)
{
	if (!hwnd) return fail(1400);
	int ok = 0;
	pthread_mutex_lock(&xmx);
	if (x_open()) {
		XErrH old = X.SetErrorHandler(on_x_error);
		XID root, parent, *kids = NULL; unsigned n; x_error = 0;
		if (X.QueryTree(dpy, (XID)hwnd, &root, &parent, &kids, &n) && !x_error) {   /* the window exists */
			if (kids) X.Free(kids);
			XEvent e; memset(&e, 0, sizeof e);
			e.c.type = 33; /* ClientMessage */ e.c.window = (XID)hwnd; e.c.format = 32;
			e.c.message_type = X.InternAtom(dpy, "_SWF_PostMessageAtom", 0);
			e.c.l[0] = (long)hwnd; e.c.l[1] = (long)msg; e.c.l[2] = (long)wp; e.c.l[3] = (long)lp;
			X.SendEvent(dpy, (XID)hwnd, 0, 0, &e);
			X.Sync(dpy, 0);
			ok = !x_error;
		}
		X.Sync(dpy, 0);
		X.SetErrorHandler(old);
	}
	pthread_mutex_unlock(&xmx);
	if (!ok) return fail(1400);
	SetLastError(0);
	return 1;
}
API int PostMessageW(void *h, u32 m, int32_t w, int32_t l) { return post_message(h, m, w, l); }
