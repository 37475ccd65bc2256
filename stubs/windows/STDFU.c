/* Stand-in for STDFU.dll, the DFU driver library of the BA750 bootloader: no device path opens, as
   on a Windows machine with no device in DFU mode. */
#include "windows.h"

#define STDFU_NOERROR 0x12340000u
#define STDFU_OPENDRIVERERROR 0x12340001u

DWORD STDFU_Open(const char *device_path, HANDLE *device)
{
    *device = 0;
    return STDFU_OPENDRIVERERROR;
}

DWORD STDFU_Close(HANDLE *device)
{
    return STDFU_NOERROR;
}

DWORD STDFU_GetDeviceDescriptor(HANDLE *device, void *descriptor)
{
    return STDFU_OPENDRIVERERROR;
}

DWORD STDFU_GetStringDescriptor(HANDLE *device, DWORD index, char *text, unsigned int length)
{
    return STDFU_OPENDRIVERERROR;
}
