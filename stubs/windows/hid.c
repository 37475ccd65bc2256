/* Stand-in for hid.dll: no handle is a HID device, as on a Windows machine with no tester attached. */
#include "windows.h"

#define HIDP_STATUS_INVALID_PREPARSED_DATA ((int)0xC0110001)

BOOL HidD_GetPreparsedData(HANDLE device, void **preparsed)
{
    *preparsed = 0;
    SetLastError(ERROR_INVALID_HANDLE);
    return FALSE;
}

BOOL HidD_FreePreparsedData(void *preparsed)
{
    return FALSE;
}

int HidP_GetCaps(void *preparsed, void *caps)
{
    return HIDP_STATUS_INVALID_PREPARSED_DATA;
}

BOOL HidD_GetSerialNumberString(HANDLE device, void *buffer, DWORD length)
{
    return FALSE;
}

BOOL HidD_GetManufacturerString(HANDLE device, void *buffer, DWORD length)
{
    return FALSE;
}

BOOL HidD_GetProductString(HANDLE device, void *buffer, DWORD length)
{
    return FALSE;
}
