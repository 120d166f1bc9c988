/* Stand-in for the Windows Kernel32 calls that ReflectHelper makes (LoadLibrary, GetProcAddress,
 * FreeLibrary, GetLastError, FormatMessage), on dlopen, dlsym and dlclose. GetLastError and
 * FormatMessage give the last dlerror text. */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

static char last_error[1024];

static void keep_error(void)
{
    const char *e = dlerror();
    strncpy(last_error, e ? e : "unknown error", sizeof last_error - 1);
}

void *LoadLibrary(const char *name)
{
    void *h = dlopen(name, RTLD_NOW);
    if (!h)
        keep_error();
    return h;
}

void *GetProcAddress(void *handle, const char *name)
{
    void *p = dlsym(handle, name);
    if (!p)
        keep_error();
    return p;
}

void *FreeLibrary(void *handle)
{
    return (void *)(long)(dlclose(handle) == 0);
}

int GetLastError(void)
{
    return last_error[0] ? 1 : 0;
}

/* Gives the text of the last error as a malloc'd string in *buf; its length, 0 when there is none. */
int FormatMessage(int flags, void **source, int msgid, int langid, char **buf, int size, void **args)
{
    if (msgid == 0)
        return 0;
    *buf = strdup(last_error);
    return (int)strlen(last_error);
}
