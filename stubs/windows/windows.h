/* Stand-in for the Windows SDK types and error codes that the stubs of stubs/windows use. */
#ifndef STUBS_WINDOWS_H
#define STUBS_WINDOWS_H
#include <errno.h>
#include <stdint.h>

typedef int BOOL;
typedef void *HANDLE;
typedef uint32_t DWORD;
typedef uint16_t WCHAR;
#define TRUE 1
#define FALSE 0
#define INVALID_HANDLE_VALUE ((HANDLE)(intptr_t)-1)

/* Mono reads errno after a call with SetLastError = true, so errno carries the Win32 error. */
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_NO_MORE_ITEMS 259
#define SetLastError(code) (errno = (code))
#endif
