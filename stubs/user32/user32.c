/* Stand-in for the Windows user32 calls that MainForm imports, for Mono on Linux.
   SetProp, GetProp and RemoveProp keep a real table of (window, name) -> value.
   SendMessage has no other process's window to reach here and returns 0. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

struct prop { void *hwnd; char *name; intptr_t value; struct prop *next; };
static struct prop *props;
static pthread_mutex_t props_lock = PTHREAD_MUTEX_INITIALIZER;

static struct prop **find(void *hwnd, const char *name)
{
    struct prop **p = &props;
    while (*p && !((*p)->hwnd == hwnd && strcmp((*p)->name, name) == 0))
        p = &(*p)->next;
    return p;
}

int SetProp(void *hwnd, const char *name, int value)
{
    pthread_mutex_lock(&props_lock);
    struct prop **p = find(hwnd, name);
    if (!*p) {
        *p = calloc(1, sizeof(struct prop));
        (*p)->hwnd = hwnd;
        (*p)->name = strdup(name);
    }
    (*p)->value = value;
    pthread_mutex_unlock(&props_lock);
    return 1;
}

intptr_t GetProp(void *hwnd, const char *name)
{
    pthread_mutex_lock(&props_lock);
    struct prop **p = find(hwnd, name);
    intptr_t value = *p ? (*p)->value : 0;
    pthread_mutex_unlock(&props_lock);
    return value;
}

intptr_t RemoveProp(void *hwnd, const char *name)
{
    pthread_mutex_lock(&props_lock);
    struct prop **p = find(hwnd, name), *gone = *p;
    intptr_t value = 0;
    if (gone) {
        value = gone->value;
        *p = gone->next;
        free(gone->name);
        free(gone);
    }
    pthread_mutex_unlock(&props_lock);
    return value;
}

int64_t SendMessage(void *hwnd, unsigned int msg, void *wparam, void *lparam)
{
    return 0;
}
