/*
 * user32.c - a stand-in for the Windows host's user32.dll, written on Xlib, for running
 * slimKEYS under Mono/X11 (built into bin/libuser32.so, which Mono loads for "user32.dll").
 * It is not part of the product: on Windows the real user32 is used.
 *
 * Windows are X windows (a Mono control's Handle is its X client window); functions that act
 * on top-level windows act on the top-level ancestor (the child of the root window).
 * Hot keys are passive key grabs on the root window; a listener thread turns a grabbed
 * KeyPress into WM_HOTKEY, sent to the window as the "_SWF_PostMessageAtom" ClientMessage
 * that Mono's WinForms hands to the control's WndProc. All Xlib use goes through one
 * connection guarded by one mutex; every call answers 0/FALSE when no display can be opened.
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/Xatom.h>
#include <X11/keysym.h>
#include <X11/XF86keysym.h>
#include <pthread.h>
#include <poll.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int BOOL;
typedef void *HWND;
typedef int (*WNDENUMPROC)(HWND, void *);
typedef struct { int left, top, right, bottom; } RECT;

#define WIN(h) ((Window)(uintptr_t)(h))
#define HW(w) ((HWND)(uintptr_t)(w))
#define WM_HOTKEY 0x0312
#define GWL_EXSTYLE (-20)
#define WS_EX_TOPMOST 0x8
#define WS_EX_TOOLWINDOW 0x80
#define WS_EX_WINDOWEDGE 0x100
#define WS_EX_LAYERED 0x80000
#define LWA_ALPHA 0x2

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static Display *dpy;
static Window root;
static int tried;
static Atom a_post, a_pid, a_opacity, a_state, a_above, a_wmstate, a_netname, a_utf8, a_active,
            a_type, a_types[6];

/* ---- connection, locking and error trapping ---- */

static XErrorHandler prev_handler;
static int trapped;

static int on_error(Display *d, XErrorEvent *e)
{
    if (d == dpy) { if (!trapped) trapped = e->error_code; return 0; }
    return prev_handler ? prev_handler(d, e) : 0;
}

static int enter(void)          /* lock, open the display if needed, trap X errors */
{
    pthread_mutex_lock(&mu);
    if (!dpy && !tried) {
        static const char *types[6] = { "_NET_WM_WINDOW_TYPE_UTILITY", "_NET_WM_WINDOW_TYPE_TOOLBAR",
            "_NET_WM_WINDOW_TYPE_MENU", "_NET_WM_WINDOW_TYPE_DROPDOWN_MENU",
            "_NET_WM_WINDOW_TYPE_POPUP_MENU", "_NET_WM_WINDOW_TYPE_TOOLTIP" };
        tried = 1;
        XInitThreads();
        if ((dpy = XOpenDisplay(NULL))) {
            root = DefaultRootWindow(dpy);
            a_post = XInternAtom(dpy, "_SWF_PostMessageAtom", False);
            a_pid = XInternAtom(dpy, "_NET_WM_PID", False);
            a_opacity = XInternAtom(dpy, "_NET_WM_WINDOW_OPACITY", False);
            a_state = XInternAtom(dpy, "_NET_WM_STATE", False);
            a_above = XInternAtom(dpy, "_NET_WM_STATE_ABOVE", False);
            a_wmstate = XInternAtom(dpy, "WM_STATE", False);
            a_netname = XInternAtom(dpy, "_NET_WM_NAME", False);
            a_utf8 = XInternAtom(dpy, "UTF8_STRING", False);
            a_active = XInternAtom(dpy, "_NET_ACTIVE_WINDOW", False);
            a_type = XInternAtom(dpy, "_NET_WM_WINDOW_TYPE", False);
            for (int i = 0; i < 6; i++) a_types[i] = XInternAtom(dpy, types[i], False);
        }
    }
    if (!dpy) { pthread_mutex_unlock(&mu); return 0; }
    XErrorHandler h = XSetErrorHandler(on_error);
    if (h != on_error) prev_handler = h;
    trapped = 0;
    return 1;
}

static void leave(void)
{
    XSync(dpy, False);
    XErrorHandler h = XSetErrorHandler(prev_handler);
    if (h != on_error) XSetErrorHandler(h);   /* someone else installed theirs meanwhile */
    pthread_mutex_unlock(&mu);
}

/* ---- helpers on the window tree (called with the lock held) ---- */

static char *utf8(const unsigned short *s)
{
    if (!s) return NULL;
    size_t n = 0;
    while (s[n]) n++;
    unsigned char *o = malloc(n * 3 + 1), *p = o;
    for (size_t i = 0; i < n; i++) {
        unsigned c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 0x3F); *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return (char *)o;
}

/* children bottom-to-top (X order); caller frees with XFree; *parent gets the parent */
static Window *children(Window w, unsigned *n, Window *parent)
{
    Window r, p = 0, *c = NULL;
    *n = 0;
    if (!XQueryTree(dpy, w, &r, &p, &c, n)) { *n = 0; c = NULL; }
    if (parent) *parent = p;
    return c;
}

static Window parent_of(Window w)
{
    unsigned n; Window p = 0, *c = children(w, &n, &p);
    if (c) XFree(c);
    return p;
}

static Window toplevel(Window w)
{
    while (w && w != root) {
        Window p = parent_of(w);
        if (!p) return 0;
        if (p == root) return w;
        w = p;
    }
    return 0;
}

static unsigned char *prop(Window w, Atom a, Atom type, unsigned long *count, Atom *got)
{
    Atom t; int f; unsigned long n = 0, rest; unsigned char *d = NULL;
    if (XGetWindowProperty(dpy, w, a, 0, 4096, False, type, &t, &f, &n, &rest, &d) != Success || t == None) {
        if (d) XFree(d);
        return NULL;
    }
    if (count) *count = n;
    if (got) *got = t;
    return d;
}

static int has_prop(Window w, Atom a)
{
    unsigned char *d = prop(w, a, AnyPropertyType, NULL, NULL);
    if (d) XFree(d);
    return d != NULL;
}

/* preorder walk of w's descendants, topmost child first, down to depth; stops at fn's nonzero */
static Window walk(Window w, int depth, int (*fn)(Window, void *), void *arg)
{
    if (depth <= 0) return 0;
    unsigned n; Window *c = children(w, &n, NULL), found = 0;
    for (int i = (int)n - 1; i >= 0 && !found; i--)
        found = fn(c[i], arg) ? c[i] : walk(c[i], depth - 1, fn, arg);
    if (c) XFree(c);
    return found;
}

static int has_atom_fn(Window w, void *a) { return has_prop(w, *(Atom *)a); }

/* w itself or the first descendant (a client below a frame) carrying property a */
static Window with_prop(Window w, Atom a)
{
    return has_prop(w, a) ? w : walk(w, 3, has_atom_fn, &a);
}

/* a window that stands for a whole top-level window: the top-level ancestor itself, a WM's
   client, or a client window filling such a window (a Mono form's Handle) */
static Window frame_of(Window w)
{
    Window t = toplevel(w);
    if (!t || t == w || has_prop(w, a_wmstate)) return t;
    Window p = parent_of(w);
    XWindowAttributes a, b;
    if ((p == t || has_prop(p, a_wmstate)) && XGetWindowAttributes(dpy, w, &a) && XGetWindowAttributes(dpy, p, &b)
        && a.x == 0 && a.y == 0 && a.width == b.width && a.height == b.height)
        return t;
    return w;
}

static int viewable(Window w)
{
    XWindowAttributes a;
    return w && XGetWindowAttributes(dpy, w, &a) && a.map_state == IsViewable;
}

/* ---- per-window values: extended style, topmost flag, geometry saved before maximize ---- */

typedef struct { Window w; int has_ex, exstyle, topmost, saved, x, y, cx, cy; } WinRec;
static WinRec *recs;
static int nrecs, caprecs;

static WinRec *rec(Window w, int create)
{
    for (int i = 0; i < nrecs; i++) if (recs[i].w == w) return &recs[i];
    if (!create) return NULL;
    if (nrecs == caprecs) {                  /* forget windows that are gone before growing */
        XWindowAttributes a; int k = 0;
        for (int i = 0; i < nrecs; i++) if (XGetWindowAttributes(dpy, recs[i].w, &a)) recs[k++] = recs[i];
        nrecs = k;
        if (nrecs == caprecs) recs = realloc(recs, (caprecs = caprecs ? caprecs * 2 : 64) * sizeof *recs);
    }
    memset(&recs[nrecs], 0, sizeof *recs);
    recs[nrecs].w = w;
    return &recs[nrecs++];
}

/* ---- virtual keys ---- */

static const struct { unsigned short vk; KeySym ks; } vkmap[] = {
    {0x08, XK_BackSpace}, {0x09, XK_Tab}, {0x0C, XK_Clear}, {0x0D, XK_Return}, {0x10, XK_Shift_L},
    {0x11, XK_Control_L}, {0x12, XK_Alt_L}, {0x13, XK_Pause}, {0x14, XK_Caps_Lock}, {0x1B, XK_Escape},
    {0x20, XK_space}, {0x21, XK_Prior}, {0x22, XK_Next}, {0x23, XK_End}, {0x24, XK_Home},
    {0x25, XK_Left}, {0x26, XK_Up}, {0x27, XK_Right}, {0x28, XK_Down}, {0x29, XK_Select},
    {0x2A, XK_Print}, {0x2B, XK_Execute}, {0x2C, XK_Print}, {0x2D, XK_Insert}, {0x2E, XK_Delete},
    {0x2F, XK_Help}, {0x5B, XK_Super_L}, {0x5C, XK_Super_R}, {0x5D, XK_Menu}, {0x5F, XF86XK_Sleep},
    {0x6A, XK_KP_Multiply}, {0x6B, XK_KP_Add}, {0x6C, XK_KP_Separator}, {0x6D, XK_KP_Subtract},
    {0x6E, XK_KP_Decimal}, {0x6F, XK_KP_Divide}, {0x90, XK_Num_Lock}, {0x91, XK_Scroll_Lock},
    {0xA0, XK_Shift_L}, {0xA1, XK_Shift_R}, {0xA2, XK_Control_L}, {0xA3, XK_Control_R},
    {0xA4, XK_Alt_L}, {0xA5, XK_Alt_R}, {0xA6, XF86XK_Back}, {0xA7, XF86XK_Forward},
    {0xA8, XF86XK_Refresh}, {0xA9, XF86XK_Stop}, {0xAA, XF86XK_Search}, {0xAB, XF86XK_Favorites},
    {0xAC, XF86XK_HomePage}, {0xAD, XF86XK_AudioMute}, {0xAE, XF86XK_AudioLowerVolume},
    {0xAF, XF86XK_AudioRaiseVolume}, {0xB0, XF86XK_AudioNext}, {0xB1, XF86XK_AudioPrev},
    {0xB2, XF86XK_AudioStop}, {0xB3, XF86XK_AudioPlay}, {0xB4, XF86XK_Mail},
    {0xB5, XF86XK_AudioMedia}, {0xB6, XF86XK_MyComputer}, {0xB7, XF86XK_Calculator},
    {0xBA, XK_semicolon}, {0xBB, XK_equal}, {0xBC, XK_comma}, {0xBD, XK_minus}, {0xBE, XK_period},
    {0xBF, XK_slash}, {0xC0, XK_grave}, {0xDB, XK_bracketleft}, {0xDC, XK_backslash},
    {0xDD, XK_bracketright}, {0xDE, XK_apostrophe}, {0xE2, XK_less},
};

static KeySym vk_keysym(unsigned vk)
{
    if (vk >= 'A' && vk <= 'Z') return XK_a + (vk - 'A');
    if (vk >= '0' && vk <= '9') return XK_0 + (vk - '0');
    if (vk >= 0x60 && vk <= 0x69) return XK_KP_0 + (vk - 0x60);
    if (vk >= 0x70 && vk <= 0x87) return XK_F1 + (vk - 0x70);
    for (size_t i = 0; i < sizeof vkmap / sizeof *vkmap; i++) if (vkmap[i].vk == vk) return vkmap[i].ks;
    return NoSymbol;
}

static unsigned x_mods(unsigned m)
{
    return (m & 1 ? Mod1Mask : 0) | (m & 2 ? ControlMask : 0) | (m & 4 ? ShiftMask : 0) | (m & 8 ? Mod4Mask : 0);
}

#define MODS (Mod1Mask | ControlMask | ShiftMask | Mod4Mask)
static const unsigned lock_variants[4] = { 0, LockMask, Mod2Mask, LockMask | Mod2Mask };

/* ---- hot keys ---- */

typedef struct { Window w; int id; unsigned vk, mods; KeyCode code; unsigned xmods; } HotKey;
static HotKey keys[256];
static int nkeys;
static pthread_t listener;
static int listening;

static void grab(KeyCode code, unsigned xmods, int on)
{
    for (int i = 0; i < 4; i++)
        if (on) XGrabKey(dpy, code, xmods | lock_variants[i], root, False, GrabModeAsync, GrabModeAsync);
        else XUngrabKey(dpy, code, xmods | lock_variants[i], root);
}

static void *listen_main(void *unused)
{
    (void)unused;
    for (;;) {
        if (!enter()) return NULL;
        int fd = ConnectionNumber(dpy);
        while (XPending(dpy)) {
            XEvent ev;
            XNextEvent(dpy, &ev);
            if (ev.type == MappingNotify) { XRefreshKeyboardMapping(&ev.xmapping); continue; }
            if (ev.type != KeyPress) continue;
            XUngrabKeyboard(dpy, ev.xkey.time);   /* end the grab the press began: later releases go to the focused window */
            for (int i = 0; i < nkeys; i++) {
                if (keys[i].code != ev.xkey.keycode || keys[i].xmods != (ev.xkey.state & MODS)) continue;
                XEvent m;
                memset(&m, 0, sizeof m);
                m.xclient.type = ClientMessage;
                m.xclient.window = keys[i].w;
                m.xclient.message_type = a_post;
                m.xclient.format = 32;
                m.xclient.data.l[0] = (long)keys[i].w;
                m.xclient.data.l[1] = WM_HOTKEY;
                m.xclient.data.l[2] = keys[i].id;
                m.xclient.data.l[3] = (long)(keys[i].vk << 16 | keys[i].mods);
                XSendEvent(dpy, keys[i].w, False, 0, &m);
                XFlush(dpy);
                break;
            }
        }
        leave();
        struct pollfd p = { fd, POLLIN, 0 };
        poll(&p, 1, 100);   /* without the lock; the timeout also catches events queued by others' XSync */
    }
}

BOOL RegisterHotKey(HWND hwnd, int id, unsigned mods, unsigned vk)
{
    if (!enter()) return 0;
    BOOL ok = 0;
    KeySym ks = vk_keysym(vk);
    KeyCode code = ks == NoSymbol ? 0 : XKeysymToKeycode(dpy, ks);
    unsigned xm = x_mods(mods);
    int dup = 0;
    for (int i = 0; i < nkeys; i++) if (keys[i].code == code && keys[i].xmods == xm) dup = 1;
    if (code && !dup && nkeys < 256) {
        XSync(dpy, False);
        trapped = 0;
        grab(code, xm, 1);
        XSync(dpy, False);
        if (trapped) grab(code, xm, 0);     /* BadAccess: another client holds the combination */
        else {
            keys[nkeys++] = (HotKey){ WIN(hwnd), id, vk, mods & 0xF, code, xm };
            ok = 1;
            if (!listening && (listening = pthread_create(&listener, NULL, listen_main, NULL) == 0))
                pthread_detach(listener);
        }
    }
    leave();
    return ok;
}

BOOL UnregisterHotKey(HWND hwnd, int id)
{
    if (!enter()) return 0;
    BOOL found = 0;
    for (int i = 0; i < nkeys; i++)
        if (keys[i].w == WIN(hwnd) && keys[i].id == id) {
            grab(keys[i].code, keys[i].xmods, 0);
            keys[i--] = keys[--nkeys];
            found = 1;
        }
    leave();
    return found;
}

unsigned RegisterWindowMessage(const unsigned short *name)
{
    if (!name || !enter()) return 0;
    char *s = utf8(name);
    Atom a = XInternAtom(dpy, s, False);
    free(s);
    leave();
    return a ? 0xC000 + (unsigned)a : 0;
}

/* ---- enumeration ---- */

typedef struct { Window *w; int n, cap; } List;

static int collect_fn(Window w, void *l_)
{
    List *l = l_;
    if (l->n == l->cap) l->w = realloc(l->w, (l->cap = l->cap ? l->cap * 2 : 64) * sizeof *l->w);
    l->w[l->n++] = w;
    return 0;
}

static BOOL enum_list(Window parent, int depth, WNDENUMPROC cb, void *lparam)
{
    List l = { NULL, 0, 0 };
    if (!cb || !enter()) return 0;
    walk(parent ? parent : root, depth, collect_fn, &l);
    leave();
    for (int i = 0; i < l.n; i++) if (!cb(HW(l.w[i]), lparam)) break;   /* no lock held: cb may call us */
    free(l.w);
    return 1;
}

BOOL EnumWindows(WNDENUMPROC cb, void *lparam) { return enum_list(0, 1, cb, lparam); }

BOOL EnumChildWindows(HWND parent, WNDENUMPROC cb, void *lparam) { return enum_list(WIN(parent), 64, cb, lparam); }

/* ---- queries ---- */

BOOL IsWindowVisible(HWND hwnd)
{
    if (!hwnd || !enter()) return 0;
    BOOL v = viewable(WIN(hwnd));
    leave();
    return v;
}

BOOL GetWindowRect(HWND hwnd, RECT *r)
{
    if (!hwnd || !r || !enter()) return 0;
    Window w = frame_of(WIN(hwnd)), child;
    XWindowAttributes a;
    int x, y;
    BOOL ok = w && XGetWindowAttributes(dpy, w, &a) && XTranslateCoordinates(dpy, w, root, 0, 0, &x, &y, &child);
    if (ok) {
        r->left = x - a.border_width;
        r->top = y - a.border_width;
        r->right = r->left + a.width + 2 * a.border_width;
        r->bottom = r->top + a.height + 2 * a.border_width;
    }
    leave();
    return ok;
}

HWND GetForegroundWindow(void)
{
    if (!enter()) return 0;
    Window f = 0;
    int rev;
    XGetInputFocus(dpy, &f, &rev);
    if (f == None || f == PointerRoot || f == root) {          /* fall back to the WM's idea */
        unsigned long n = 0;
        unsigned char *d = prop(root, a_active, XA_WINDOW, &n, NULL);
        f = d && n ? (Window)((long *)d)[0] : 0;
        if (d) XFree(d);
    }
    f = f ? toplevel(f) : 0;
    leave();
    return HW(f);
}

unsigned GetWindowThreadProcessId(HWND hwnd, unsigned *pid)
{
    unsigned p = 0;
    if (hwnd && enter()) {
        Window t = toplevel(WIN(hwnd)), w = t ? with_prop(t, a_pid) : 0;
        unsigned long n = 0;
        unsigned char *d = w ? prop(w, a_pid, XA_CARDINAL, &n, NULL) : NULL;
        if (d && n) p = (unsigned)((long *)d)[0];
        if (d) XFree(d);
        leave();
    }
    if (pid) *pid = p;
    return p;    /* the process id also stands for the thread id */
}

HWND GetWindow(HWND hwnd, unsigned cmd)
{
    if (!hwnd || !enter()) return 0;
    Window w = WIN(hwnd), r = 0;
    if (cmd == 5) {                                             /* GW_CHILD: topmost child */
        unsigned n; Window *c = children(w, &n, NULL);
        r = n ? c[n - 1] : 0;
        if (c) XFree(c);
    } else if (cmd == 4) {                                      /* GW_OWNER: WM_TRANSIENT_FOR */
        Window t = toplevel(w), c = t ? with_prop(t, XA_WM_TRANSIENT_FOR) : 0, o = 0;
        if (c && XGetTransientForHint(dpy, c, &o)) r = toplevel(o);
    } else if (cmd <= 3) {
        Window t = toplevel(w);
        unsigned n; Window *c = children(root, &n, NULL);
        int i = 0;
        while (i < (int)n && c[i] != t) i++;
        if (cmd == 0 && n) r = c[n - 1];
        else if (cmd == 1 && n) r = c[0];
        else if (cmd == 2 && i < (int)n && i > 0) r = c[i - 1];        /* next below */
        else if (cmd == 3 && i + 1 < (int)n) r = c[i + 1];             /* previous above */
        if (c) XFree(c);
    }
    leave();
    return HW(r);
}

static char *text_prop(Window w, Atom a)  /* a name property as UTF-8 (STRING is Latin-1) */
{
    unsigned long n = 0; Atom t = None;
    unsigned char *d = prop(w, a, AnyPropertyType, &n, &t), *o;
    if (!d) return NULL;
    o = malloc(n * 2 + 1);
    size_t k = 0;
    for (unsigned long i = 0; i < n; i++)
        if (t == XA_STRING && d[i] >= 0x80) { o[k++] = 0xC0 | d[i] >> 6; o[k++] = 0x80 | (d[i] & 0x3F); }
        else o[k++] = d[i];
    o[k] = 0;
    XFree(d);
    return (char *)o;
}

typedef struct { const char *cls, *name; } Find;

static int find_fn(Window w, void *f_)
{
    Find *f = f_;
    int ok = 1;
    if (f->cls) {
        XClassHint h = { NULL, NULL };
        ok = XGetClassHint(dpy, w, &h) && ((h.res_class && !strcmp(h.res_class, f->cls)) || (h.res_name && !strcmp(h.res_name, f->cls)));
        if (h.res_class) XFree(h.res_class);
        if (h.res_name) XFree(h.res_name);
    }
    if (ok && f->name) {
        char *a = text_prop(w, a_netname), *b = text_prop(w, XA_WM_NAME);
        ok = (a && !strcmp(a, f->name)) || (b && !strcmp(b, f->name));
        free(a);
        free(b);
    }
    return ok;
}

HWND FindWindow(const unsigned short *cls, const unsigned short *name)
{
    if (!enter()) return 0;
    Find f = { utf8(cls), utf8(name) };
    Window r = 0;
    if (f.cls || f.name) {
        unsigned n; Window *c = children(root, &n, NULL);
        for (int i = (int)n - 1; i >= 0 && !r; i--)             /* top-level windows, top first */
            if (find_fn(c[i], &f) || walk(c[i], 2, find_fn, &f)) r = c[i];
        if (c) XFree(c);
    }
    free((void *)f.cls);
    free((void *)f.name);
    leave();
    return HW(r);
}

/* ---- changes ---- */

static void set_above(Window t, int on)
{
    Window c = with_prop(t, a_wmstate);
    c = c ? c : t;
    unsigned long n = 0, k = 0;
    unsigned char *d = prop(c, a_state, XA_ATOM, &n, NULL);
    Atom *s = malloc((n + 1) * sizeof(Atom));
    for (unsigned long i = 0; i < n; i++) if (((Atom *)d)[i] != a_above) s[k++] = ((Atom *)d)[i];
    if (on) s[k++] = a_above;
    if (d) XFree(d);
    XChangeProperty(dpy, c, a_state, XA_ATOM, 32, PropModeReplace, (unsigned char *)s, (int)k);
    free(s);
    XEvent e;                                                   /* tell a window manager too */
    memset(&e, 0, sizeof e);
    e.xclient.type = ClientMessage;
    e.xclient.window = c;
    e.xclient.message_type = a_state;
    e.xclient.format = 32;
    e.xclient.data.l[0] = on;
    e.xclient.data.l[1] = (long)a_above;
    e.xclient.data.l[3] = 1;
    XSendEvent(dpy, root, False, SubstructureRedirectMask | SubstructureNotifyMask, &e);
    rec(t, 1)->topmost = on;
}

BOOL SetWindowPos(HWND hwnd, HWND after, int x, int y, int cx, int cy, unsigned flags)
{
    if (!hwnd || !enter()) return 0;
    Window t = toplevel(WIN(hwnd));
    XWindowAttributes wa;
    if (t && XGetWindowAttributes(dpy, t, &wa)) {
        cx = cx - 2 * wa.border_width > 0 ? cx - 2 * wa.border_width : 1;   /* cx, cy count the border */
        cy = cy - 2 * wa.border_width > 0 ? cy - 2 * wa.border_width : 1;
        if (!(flags & 2) && !(flags & 1)) XMoveResizeWindow(dpy, t, x, y, cx, cy);
        else if (!(flags & 2)) XMoveWindow(dpy, t, x, y);
        else if (!(flags & 1)) XResizeWindow(dpy, t, cx, cy);
        if (!(flags & 4)) {
            intptr_t a = (intptr_t)after;
            if (a == 0 || a == -1) {
                if (a == -1) set_above(t, 1);
                XRaiseWindow(dpy, t);
                WinRec *me = rec(t, 0);
                if (!me || !me->topmost)                        /* stay below topmost windows */
                    for (int i = 0; i < nrecs; i++) if (recs[i].topmost && recs[i].w != t) XRaiseWindow(dpy, recs[i].w);
            } else if (a == 1) XLowerWindow(dpy, t);
            else if (a == -2) set_above(t, 0);
            else {
                XWindowChanges ch;
                ch.sibling = toplevel(WIN(after));
                ch.stack_mode = Below;
                if (ch.sibling && ch.sibling != t) XConfigureWindow(dpy, t, CWSibling | CWStackMode, &ch);
            }
        }
        if (flags & 0x40) XMapWindow(dpy, t);
        if (flags & 0x80) XUnmapWindow(dpy, t);
    }
    leave();
    return t != 0;
}

BOOL ShowWindow(HWND hwnd, int cmd)
{
    if (!hwnd || !enter()) return 0;
    Window t = toplevel(WIN(hwnd));
    BOOL was = viewable(t);
    WinRec *r = t ? rec(t, 0) : NULL;
    XWindowAttributes a;
    if (!t) ;
    else if (cmd == 0) XUnmapWindow(dpy, t);
    else if (cmd == 3 && XGetWindowAttributes(dpy, t, &a)) {
        if (!(r && r->saved)) {
            r = rec(t, 1);
            r->saved = 1; r->x = a.x; r->y = a.y; r->cx = a.width; r->cy = a.height;
        }
        int s = DefaultScreen(dpy), b = 2 * a.border_width;
        XMoveResizeWindow(dpy, t, 0, 0, DisplayWidth(dpy, s) - b, DisplayHeight(dpy, s) - b);
        XMapRaised(dpy, t);
    } else if (cmd == 2 || cmd == 6 || cmd == 7) {
        Window c = with_prop(t, a_wmstate);
        if (c) XIconifyWindow(dpy, c, DefaultScreen(dpy));
        else XUnmapWindow(dpy, t);   /* no window manager: nothing would iconify it */
    } else {
        if ((cmd == 1 || cmd == 9) && r && r->saved) {
            XMoveResizeWindow(dpy, t, r->x, r->y, r->cx, r->cy);
            r->saved = 0;
        }
        XMapWindow(dpy, t);
    }
    leave();
    return was;
}

BOOL SetLayeredWindowAttributes(HWND hwnd, unsigned key, unsigned char alpha, unsigned flags)
{
    (void)key;
    if (!hwnd || !enter()) return 0;
    Window t = toplevel(WIN(hwnd));
    if (t && (flags & LWA_ALPHA)) {
        unsigned long v = alpha * 0x01010101UL;
        XChangeProperty(dpy, t, a_opacity, XA_CARDINAL, 32, PropModeReplace, (unsigned char *)&v, 1);
    }
    XSync(dpy, False);
    BOOL ok = t && !trapped;
    leave();
    return ok;
}

BOOL GetLayeredWindowAttributes(HWND hwnd, unsigned *key, unsigned char *alpha, unsigned *flags)
{
    if (!hwnd || !enter()) return 0;
    Window t = toplevel(WIN(hwnd));
    unsigned long n = 0;
    unsigned char *d = t ? prop(t, a_opacity, XA_CARDINAL, &n, NULL) : NULL;
    BOOL ok = d && n;
    if (ok) {
        if (key) *key = 0;
        if (alpha) *alpha = (unsigned char)((((unsigned long *)d)[0] & 0xFFFFFFFFUL) >> 24);
        if (flags) *flags = LWA_ALPHA;
    }
    if (d) XFree(d);
    leave();
    return ok;
}

/* first use of a window: its extended style as Windows would report it, read from X */
static int initial_exstyle(Window w)
{
    Window t = toplevel(w), c = t ? with_prop(t, a_wmstate) : 0;
    XWindowAttributes a;
    int ex = 0;
    if (!t || !XGetWindowAttributes(dpy, t, &a)) return 0;
    c = c ? c : t;
    ex |= a.override_redirect ? WS_EX_TOOLWINDOW : WS_EX_WINDOWEDGE;
    if (has_prop(t, a_opacity)) ex |= WS_EX_LAYERED;
    unsigned long n = 0;
    unsigned char *d = prop(c, a_state, XA_ATOM, &n, NULL);
    for (unsigned long i = 0; d && i < n; i++) if (((Atom *)d)[i] == a_above) ex |= WS_EX_TOPMOST;
    if (d) XFree(d);
    d = prop(c, a_type, XA_ATOM, &n, NULL);
    for (unsigned long i = 0; d && i < n; i++)
        for (int j = 0; j < 6; j++) if (((Atom *)d)[i] == a_types[j]) ex |= WS_EX_TOOLWINDOW;
    if (d) XFree(d);
    return ex;
}

static int window_long(HWND hwnd, int index, int value, int set)
{
    if (!hwnd || index != GWL_EXSTYLE || !enter()) return 0;
    Window w = WIN(hwnd);
    XWindowAttributes a;
    int old = 0;
    if (XGetWindowAttributes(dpy, w, &a)) {
        WinRec *r = rec(w, 1);
        if (!r->has_ex) { r->exstyle = initial_exstyle(w); r->has_ex = 1; }
        old = r->exstyle;
        if (set) r->exstyle = value;
    }
    leave();
    return old;
}

int GetWindowLong(HWND hwnd, int index) { return window_long(hwnd, index, 0, 0); }

int SetWindowLong(HWND hwnd, int index, int value) { return window_long(hwnd, index, value, 1); }

short GetKeyState(int vk)
{
    if (!enter()) return 0;
    int down = 0;
    if (vk >= 1 && vk <= 6 && vk != 3) {                        /* mouse buttons */
        Window r, c; int x, y, wx, wy; unsigned m = 0;
        static const unsigned bit[7] = { 0, Button1Mask, Button3Mask, 0, Button2Mask, Button4Mask, Button5Mask };
        down = XQueryPointer(dpy, root, &r, &c, &x, &y, &wx, &wy, &m) && (m & bit[vk]);
    } else {
        char km[32];
        KeySym ks[2] = { vk_keysym((unsigned)vk), NoSymbol };
        if (vk >= 0x10 && vk <= 0x12) ks[1] = vk == 0x10 ? XK_Shift_R : vk == 0x11 ? XK_Control_R : XK_Alt_R;
        XQueryKeymap(dpy, km);
        for (int i = 0; i < 2; i++) {
            KeyCode k = ks[i] == NoSymbol ? 0 : XKeysymToKeycode(dpy, ks[i]);
            if (k && (km[k >> 3] & (1 << (k & 7)))) down = 1;
        }
    }
    leave();
    return down ? (short)0x8000 : 0;
}

/* only the unused VolumeLabelWindow calls these */
BOOL InvalidateRect(HWND hwnd, const RECT *r, BOOL erase) { (void)hwnd; (void)r; (void)erase; return 1; }

uintptr_t SetTimer(HWND hwnd, uintptr_t id, unsigned ms, void *fn)
{
    static uintptr_t next = 1;
    (void)hwnd; (void)ms; (void)fn;
    return id ? id : __sync_fetch_and_add(&next, 1);
}

BOOL KillTimer(HWND hwnd, uintptr_t id) { (void)hwnd; (void)id; return 1; }
