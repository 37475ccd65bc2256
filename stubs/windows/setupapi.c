/* Stand-in for setupapi.dll: every device interface class is enumerated as an empty set, as on a
   Windows machine with no tester attached. */
#include "windows.h"

static int empty_set;

HANDLE SetupDiGetClassDevsW(const void *class_guid, const WCHAR *enumerator, HANDLE parent, DWORD flags)
{
    return &empty_set;
}

BOOL SetupDiEnumDeviceInterfaces(HANDLE set, void *device_info, const void *class_guid, DWORD index, void *interface_data)
{
    SetLastError(ERROR_NO_MORE_ITEMS);
    return FALSE;
}

static BOOL no_interface_detail(void)
{
    SetLastError(ERROR_NO_MORE_ITEMS);
    return FALSE;
}

BOOL SetupDiGetDeviceInterfaceDetailA(HANDLE set, void *interface_data, void *detail, DWORD size, DWORD *required, void *device_info)
{
    return no_interface_detail();
}

BOOL SetupDiGetDeviceInterfaceDetailW(HANDLE set, void *interface_data, void *detail, DWORD size, DWORD *required, void *device_info)
{
    return no_interface_detail();
}

BOOL SetupDiDestroyDeviceInfoList(HANDLE set)
{
    return TRUE;
}
