/* Stand-in for the kernel32.dll entry points that Mono lacks, as a Windows machine with no tester
   attached answers them: device files are not found, power and restart requests are accepted. */
#include "windows.h"

static DWORD execution_state;

DWORD SetThreadExecutionState(DWORD flags)
{
    DWORD previous = execution_state;
    execution_state = flags;
    return previous;
}

HANDLE CreateFileW(const WCHAR *name, DWORD access, DWORD share, void *security, DWORD creation, DWORD flags, HANDLE template_file)
{
    SetLastError(ERROR_FILE_NOT_FOUND);
    return INVALID_HANDLE_VALUE;
}

BOOL CloseHandle(HANDLE handle)
{
    return TRUE;
}

/* The program runs without a console window of its own. */
HANDLE GetConsoleWindow(void)
{
    return 0;
}

int RegisterApplicationRestart(const WCHAR *command_line, DWORD flags)
{
    return 0;
}

int UnregisterApplicationRestart(void)
{
    return 0;
}
