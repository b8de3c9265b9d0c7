/* Stand-in for Windows' user32 on the X display named by DISPLAY: the window functions that Tiler
 * and the Shell stand-in call, done over Xlib. A top-level window is a child of the root window; no
 * window manager is assumed. One display connection, opened at the first call and held under a
 * lock, serves the UI thread and the Keep Maximized timer's thread alike. */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/extensions/XRes.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>

#define GWL_EXSTYLE -20
#define WS_EX_TOOLWINDOW 0x80
#define SW_MAXIMIZE 3
#define WM_CLOSE 16
#define MDITILE_HORIZONTAL 1

typedef int (*EnumWindowsProc)(Window hWnd, int lParam);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Display *dpy;
static int (*other_handler)(Display *, XErrorEvent *);

/* A window may go away between two calls: errors on this connection are ignored. */
static int on_error(Display *d, XErrorEvent *e)
{
    return d == dpy || !other_handler ? 0 : other_handler(d, e);
}

static void enter(void)
{
    pthread_mutex_lock(&lock);
    if (!dpy) {
        if (!(dpy = XOpenDisplay(NULL))) {
            fprintf(stderr, "user32: cannot open display %s\n", XDisplayName(NULL));
            exit(1);
        }
        other_handler = XSetErrorHandler(on_error);
    }
}

static int leave(int result)
{
    pthread_mutex_unlock(&lock);
    return result;
}

/* The first item of a 32-bit property, or -1. */
static long property(Window w, const char *name)
{
    Atom type;
    int format;
    unsigned long n, after;
    unsigned char *data = NULL;
    long value = -1;
    if (XGetWindowProperty(dpy, w, XInternAtom(dpy, name, False), 0, 1, False, AnyPropertyType,
                           &type, &format, &n, &after, &data) == Success && n && format == 32)
        value = *(long *)data;
    if (data)
        XFree(data);
    return value;
}

static Window *children(Window w, unsigned int *n)
{
    Window root, parent, *list = NULL;
    if (!XQueryTree(dpy, w, &root, &parent, &list, n))
        *n = 0;
    return list;
}

static int viewable(Window w)
{
    XWindowAttributes a;
    return XGetWindowAttributes(dpy, w, &a) && a.map_state == IsViewable;
}

static int iconic(Window w)
{
    return property(w, "WM_STATE") == IconicState;
}

/* Override-redirect windows, and those of any type but normal or dialog (docks, menus, tooltips). */
static int tool(Window w)
{
    XWindowAttributes a;
    long type = property(w, "_NET_WM_WINDOW_TYPE");
    return (XGetWindowAttributes(dpy, w, &a) && a.override_redirect) ||
           (type != -1 && type != (long)XInternAtom(dpy, "_NET_WM_WINDOW_TYPE_NORMAL", False) &&
            type != (long)XInternAtom(dpy, "_NET_WM_WINDOW_TYPE_DIALOG", False));
}

/* Docks (the tray) stay above the windows moved under them, as Windows' taskbar does. */
static void raise_docks(void)
{
    unsigned int n, i;
    Window *list = children(DefaultRootWindow(dpy), &n);
    for (i = 0; i < n; i++)
        if (property(list[i], "_NET_WM_WINDOW_TYPE") == (long)XInternAtom(dpy, "_NET_WM_WINDOW_TYPE_DOCK", False))
            XRaiseWindow(dpy, list[i]);
    if (list)
        XFree(list);
}

/* Topmost first; the callback runs outside the lock, so it may call in again. */
static int enumerate(Window parent, EnumWindowsProc proc, int lParam, int descend)
{
    unsigned int n, i;
    int go = 1;
    Window *list;
    enter();
    list = children(parent, &n);
    leave(0);
    for (i = n; go && i-- > 0;) {
        go = proc(list[i], lParam);
        if (go && descend)
            go = enumerate(list[i], proc, lParam, 1);
    }
    if (list)
        XFree(list);
    return go;
}

Window GetDesktopWindow(void)
{
    Window root;
    enter();
    root = DefaultRootWindow(dpy);
    leave(0);
    return root;
}

int EnumWindows(EnumWindowsProc proc, int lParam)
{
    return enumerate(GetDesktopWindow(), proc, lParam, 0);
}

int EnumChildWindows(Window parent, EnumWindowsProc proc, int lParam)
{
    return enumerate(parent, proc, lParam, 1);
}

int IsWindowVisible(Window w)
{
    enter();
    return leave(viewable(w));
}

int IsIconic(Window w)
{
    enter();
    return leave(iconic(w));
}

/* Covers the whole screen. */
int IsZoomed(Window w)
{
    Window root;
    int x, y;
    unsigned int width, height, border, depth;
    enter();
    return leave(XGetGeometry(dpy, w, &root, &x, &y, &width, &height, &border, &depth) && x == 0 && y == 0 &&
                 width == (unsigned)DisplayWidth(dpy, DefaultScreen(dpy)) &&
                 height == (unsigned)DisplayHeight(dpy, DefaultScreen(dpy)));
}

int GetWindowLong(Window w, int index)
{
    enter();
    return leave(index == GWL_EXSTYLE && tool(w) ? WS_EX_TOOLWINDOW : 0);
}

/* From _NET_WM_PID, else from the X-Resource extension; nonzero when found. */
int GetWindowThreadProcessId(Window w, unsigned int *pid)
{
    XResClientIdSpec spec = { w, XRES_CLIENT_ID_PID_MASK };
    XResClientIdValue *ids = NULL;
    long n = 0, i, found;
    enter();
    found = property(w, "_NET_WM_PID");
    if (found <= 0 && XResQueryClientIds(dpy, 1, &spec, &n, &ids) == Success) {
        for (i = 0; i < n && found <= 0; i++)
            found = XResGetClientPid(&ids[i]);
        XResClientIdsDestroy(n, ids);
    }
    *pid = found > 0 ? found : 0;
    return leave(*pid != 0);
}

int ShowWindow(Window w, int cmd)
{
    enter();
    if (cmd == SW_MAXIMIZE) {
        XMoveResizeWindow(dpy, w, 0, 0, DisplayWidth(dpy, DefaultScreen(dpy)), DisplayHeight(dpy, DefaultScreen(dpy)));
        raise_docks();
    }
    XFlush(dpy);
    return leave(1);
}

/* WM_CLOSE as a window manager's close button: WM_DELETE_WINDOW where the window takes it, else
 * the window's client is killed. */
long SendMessage(Window w, unsigned int msg, long wParam, long lParam)
{
    Atom *protocols, delete_window;
    int n, takes = 0;
    XEvent e = { 0 };
    if (msg != WM_CLOSE)
        return 0;
    enter();
    delete_window = XInternAtom(dpy, "WM_DELETE_WINDOW", False);
    if (XGetWMProtocols(dpy, w, &protocols, &n)) {
        while (n-- > 0)
            takes |= protocols[n] == delete_window;
        XFree(protocols);
    }
    if (takes) {
        e.xclient.type = ClientMessage;
        e.xclient.window = w;
        e.xclient.message_type = XInternAtom(dpy, "WM_PROTOCOLS", False);
        e.xclient.format = 32;
        e.xclient.data.l[0] = delete_window;
        e.xclient.data.l[1] = CurrentTime;
        XSendEvent(dpy, w, False, NoEventMask, &e);
    } else
        XKillClient(dpy, w);
    XFlush(dpy);
    return leave(0);
}

/* Tiles the desktop's visible, non-iconic windows that are not tool windows, as the Shell asks:
 * MDITILE_HORIZONTAL in full-width strips one above another, else in full-height columns. The
 * parent, rectangle and list are not used: the Shell passes none. */
unsigned short TileWindows(Window parent, unsigned int how, void *rect, unsigned int count, Window *list)
{
    unsigned int n, i, tiled = 0;
    Window *all;
    int width, height;
    enter();
    width = DisplayWidth(dpy, DefaultScreen(dpy));
    height = DisplayHeight(dpy, DefaultScreen(dpy));
    all = children(DefaultRootWindow(dpy), &n);
    for (i = 0; i < n; i++)
        if (viewable(all[i]) && !iconic(all[i]) && !tool(all[i]))
            all[tiled++] = all[i];
    /* The list runs bottom to top; the topmost window goes first, at the top or the left. */
    for (i = 0; i < tiled; i++) {
        if (how == MDITILE_HORIZONTAL)
            XMoveResizeWindow(dpy, all[tiled - 1 - i], 0, height * i / tiled, width, height / tiled);
        else
            XMoveResizeWindow(dpy, all[tiled - 1 - i], width * i / tiled, 0, width / tiled, height);
    }
    if (all)
        XFree(all);
    raise_docks();
    XFlush(dpy);
    return leave(tiled);
}
