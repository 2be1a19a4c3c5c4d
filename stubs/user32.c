/* Stand-in for Windows' user32.dll, for running RemoteLibrary on Linux: FindWindow and
 * SendMessage's WM_CLOSE, which ManageWindows calls, on the X11 windows of the display that
 * DISPLAY names. */
#include <stdint.h>
#include <string.h>
#include <X11/Xlib.h>

#define WM_CLOSE 0x0010

/* The first top-level window whose name equals the caption; 0 when there is none or no display. */
Window FindWindow(const char *className, const char *caption)
{
    Display *display = XOpenDisplay(NULL);
    if (display == NULL)
        return 0;
    Window root, parent, *children, found = 0;
    unsigned int count;
    if (XQueryTree(display, DefaultRootWindow(display), &root, &parent, &children, &count))
    {
        for (unsigned int i = 0; i < count && found == 0; i++)
        {
            char *name;
            if (XFetchName(display, children[i], &name))
            {
                if (strcmp(name, caption) == 0)
                    found = children[i];
                XFree(name);
            }
        }
        XFree(children);
    }
    XCloseDisplay(display);
    return found;
}

/* WM_CLOSE becomes X11's polite close, WM_DELETE_WINDOW, which the program may still refuse. */
intptr_t SendMessage(Window window, unsigned int message, intptr_t wParam, intptr_t lParam)
{
    Display *display;
    if (message != WM_CLOSE || (display = XOpenDisplay(NULL)) == NULL)
        return 0;
    XEvent event;
    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.window = window;
    event.xclient.message_type = XInternAtom(display, "WM_PROTOCOLS", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = XInternAtom(display, "WM_DELETE_WINDOW", False);
    event.xclient.data.l[1] = CurrentTime;
    XSendEvent(display, event.xclient.window, False, NoEventMask, &event);
    XCloseDisplay(display);
    return 0;
}
