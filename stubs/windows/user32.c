/* Stand-in for the user32.dll entry points the program imports, as a Windows desktop answers them:
   window messages are registered and accepted, menus and shutdown blocks accepted, device
   notifications registered (no device ever arrives). */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include "windows.h"

#define MAX_MESSAGES 64
#define FIRST_REGISTERED_MESSAGE 0xC000

static WCHAR *messages[MAX_MESSAGES];
static int message_count;
static pthread_mutex_t messages_lock = PTHREAD_MUTEX_INITIALIZER;

static size_t wide_length(const WCHAR *text)
{
    size_t length = 0;
    while (text[length]) length++;
    return length;
}

/* The same name gives the same message id in every call, as Windows does per session. */
unsigned int RegisterWindowMessage(const WCHAR *name)
{
    unsigned int id = 0;
    size_t size = (wide_length(name) + 1) * sizeof(WCHAR);

    pthread_mutex_lock(&messages_lock);
    for (int i = 0; i < message_count && !id; i++)
        if (memcmp(messages[i], name, size) == 0) id = FIRST_REGISTERED_MESSAGE + i;
    if (!id && message_count < MAX_MESSAGES)
    {
        messages[message_count] = memcpy(malloc(size), name, size);
        id = FIRST_REGISTERED_MESSAGE + message_count++;
    }
    pthread_mutex_unlock(&messages_lock);
    return id;
}

BOOL PostMessage(HANDLE window, unsigned int message, uintptr_t wparam, intptr_t lparam) { return TRUE; }
intptr_t SendMessage(HANDLE window, unsigned int message, uintptr_t wparam, intptr_t lparam) { return 0; }
BOOL ShowWindow(HANDLE window, int command) { return FALSE; }
BOOL ShowWindowAsync(HANDLE window, int command) { return TRUE; }
BOOL SetForegroundWindow(HANDLE window) { return TRUE; }
BOOL ShutdownBlockReasonCreate(HANDLE window, const WCHAR *reason) { return TRUE; }
BOOL ShutdownBlockReasonDestroy(HANDLE window) { return TRUE; }

static int system_menu;

HANDLE GetSystemMenu(HANDLE window, BOOL revert) { return revert ? 0 : &system_menu; }
BOOL AppendMenu(HANDLE menu, unsigned int flags, uintptr_t id, const void *item) { return TRUE; }
BOOL InsertMenu(HANDLE menu, unsigned int position, unsigned int flags, uintptr_t id, const void *item) { return TRUE; }

static intptr_t notifications;

HANDLE RegisterDeviceNotification(HANDLE recipient, void *filter, DWORD flags)
{
    return (HANDLE)__atomic_add_fetch(&notifications, 1, __ATOMIC_SEQ_CST);
}

BOOL UnregisterDeviceNotification(HANDLE notification) { return TRUE; }
