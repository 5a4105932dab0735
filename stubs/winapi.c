/* Stand-in for the Win32 calls that Common.SystemFunctionShutdown imports from kernel32.dll,
 * advapi32.dll and user32.dll (mapped here by Common.dll.config). It ends no session and turns
 * off no screen: it appends each call with its arguments to the file named by WINAPI_STUB_LOG. */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

static void record(const char *format, ...)
{
    const char *path = getenv("WINAPI_STUB_LOG");
    FILE *log;
    va_list args;
    if (path == NULL || (log = fopen(path, "a")) == NULL)
        return;
    va_start(args, format);
    vfprintf(log, format, args);
    va_end(args);
    fputc('\n', log);
    fclose(log);
}

void *GetCurrentProcess(void)
{
    record("GetCurrentProcess");
    return (void *)(intptr_t)-1; /* the pseudo handle that Windows gives */
}

int OpenProcessToken(void *process, int access, void **token)
{
    record("OpenProcessToken 0x%x", access);
    *token = (void *)(intptr_t)1;
    return 1;
}

int CloseHandle(void *handle)
{
    record("CloseHandle");
    return 1;
}

int LookupPrivilegeValue(const char *host, const char *name, int64_t *luid)
{
    record("LookupPrivilegeValue %s", name ? name : "");
    *luid = 0;
    return 1;
}

int AdjustTokenPrivileges(void *token, int disableAll, void *newState, int length, void *previous, void *returnLength)
{
    record("AdjustTokenPrivileges");
    return 1;
}

int ExitWindowsEx(int flags, int reason)
{
    record("ExitWindowsEx %d %d", flags, reason);
    return 1;
}

intptr_t SendMessage(void *window, unsigned int message, unsigned int wParam, int lParam)
{
    record("SendMessage 0x%lx 0x%x 0x%x %d", (unsigned long)(uintptr_t)window, message, wParam, lParam);
    return 0;
}
