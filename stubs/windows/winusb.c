/* Stand-in for winusb.dll: no handle is a WinUSB device, as on a Windows machine with no tester
   attached; every call fails with ERROR_INVALID_HANDLE. */
#include "windows.h"

static BOOL no_device(void)
{
    SetLastError(ERROR_INVALID_HANDLE);
    return FALSE;
}

BOOL WinUsb_Initialize(HANDLE device, HANDLE *interface_handle) { *interface_handle = 0; return no_device(); }
BOOL WinUsb_Free(HANDLE interface_handle) { return TRUE; }
BOOL WinUsb_GetAssociatedInterface(HANDLE interface_handle, unsigned char index, HANDLE *associated) { *associated = 0; return no_device(); }
BOOL WinUsb_GetDescriptor(HANDLE interface_handle, unsigned char type, unsigned char index, unsigned short language, void *buffer, DWORD length, DWORD *transferred) { return no_device(); }
BOOL WinUsb_QueryInterfaceSettings(HANDLE interface_handle, unsigned char alternate, void *descriptor) { return no_device(); }
BOOL WinUsb_QueryPipe(HANDLE interface_handle, unsigned char alternate, unsigned char pipe, void *information) { return no_device(); }
BOOL WinUsb_ControlTransfer(HANDLE interface_handle, uint64_t setup_packet, void *buffer, DWORD length, DWORD *transferred, void *overlapped) { return no_device(); }
BOOL WinUsb_WritePipe(HANDLE interface_handle, unsigned char pipe, void *buffer, DWORD length, DWORD *transferred, void *overlapped) { return no_device(); }
BOOL WinUsb_ReadPipe(HANDLE interface_handle, unsigned char pipe, void *buffer, DWORD length, DWORD *transferred, void *overlapped) { return no_device(); }
BOOL WinUsb_GetPipePolicy(HANDLE interface_handle, unsigned char pipe, DWORD policy, DWORD *length, void *value) { return no_device(); }
BOOL WinUsb_SetPipePolicy(HANDLE interface_handle, unsigned char pipe, DWORD policy, DWORD length, void *value) { return no_device(); }
