/*
 * Bit flags for bootloader commands, so a set of supported commands fits in one int combined with
 * OR. GetVersion uses bit 1 and each following member uses the next bit, up to ReadUnprotect at
 * bit 11 (0x800).
 */
using System;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2
{
    /// <summary>
    /// Source https://my.st.com/public/STe2ecommunities/mcu/Lists/cortex_mx_stm32/Flat.aspx?RootFolder=https%3a%2f%2fmy%2est%2ecom%2fpublic%2fSTe2ecommunities%2fmcu%2fLists%2fcortex%5fmx%5fstm32%2fAPI%20interface%20to%20USART%20ST%20IAP&FolderCTID=0x01200200770978C69A1141439FE559EB459D7580009C4E14902C3CDE42AB290826BDAEA2FF&currentviews=313
    /// </summary>
    [Flags]
    public enum Features
    {
        /// <summary>
        /// Get is zero, so it sets no bit and a combination cannot record it on its own.
        /// </summary>
        Get = 0x00,
        GetVersion = 0x02,
        GetID = 0x04,
        ReadMemory = 0x08,
        Go = 0x10,
        WriteMemory = 0x20,
        Erase = 0x40,
        ExtendedErase = 0x80,
        WriteProtection = 0x100,
        WriteUnprotect = 0x200,
        ReadProtection = 0x400,
        ReadUnprotect = 0x800
    }
}
