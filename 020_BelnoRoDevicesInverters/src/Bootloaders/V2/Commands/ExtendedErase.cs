/*
 * Builds and sends an erase command, code 0x44, in one of two forms: a page list or a single
 * 16-bit code. The static helpers pick the form: DoAddressErase turns an address range into page
 * indices, DoMassErase passes 0xFFFF, and DoBankErase passes 0xFFFF minus the bank number.
 */
using System;
using System.Linq;
using BelnoRo.Devices.Inverters.Bootloaders.V1;
using BelnoRo.Devices.Inverters.Bootloaders.V2.Responses;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Commands
{
    public class ExtendedErase : Command
    {
        public const byte CommandCode = 0x44;
        public const Features Feature = Features.ExtendedErase;

        public ushort[] Pages { get; private set; }
        public ushort Page { get; private set; }

        public ExtendedErase(ICommunication comm, ushort page)
            : base(comm)
        {
            // A null Pages selects the single-code form in Execute.
            Pages = null;
            Page = page;
        }

        public ExtendedErase(ICommunication comm, int[] pages)
            : base(comm)
        {
            Pages = pages.ToExtendedPageList();
        }

        protected override bool Execute()
        {
            Send(CommandCode);

            if (Pages != null)
            {
                // The count is sent as the length minus one: three pages send 2, followed by each
                // page's bytes.
                Send(
                    ((UInt16)(Pages.Length - 1)).ToBytes(),
                    Pages.SelectMany(p => p.ToBytes()).ToArray());
            }
            else
            {
                Send(Page.ToBytes());
            }
            return true;
        }

        public static bool DoAddressErase(ICommunication comm, uint startAddress, int length, uint pageSize, uint flashStart)
        {
            startAddress.ValidateAddress();
            length.ValidateLength(false);

            // Example: start 0x08000800, flashStart 0x08000000, pageSize 0x800 and length 0x1800
            // give pages 1, 2 and 3; a length under one page gives no pages.
            var pageList = Enumerable.Range((int)((startAddress - flashStart) / pageSize), (int)(length / pageSize)).ToArray();
            var command = new ExtendedErase(comm, pageList);

            return command.Execute();
        }

        public static bool DoMassErase(ICommunication comm)
        {
            var command = new ExtendedErase(comm, 0xFFFF);

            return command.Execute();
        }

        public static bool DoBankErase(ICommunication comm, int bank)
        {
            if (bank > 2 || bank < 1)
            {
                throw new ArgumentException(string.Format("Invalid ID {0}", bank), "bank");
            }

            // Bank 1 sends 0xFFFE and bank 2 sends 0xFFFD.
            var command = new ExtendedErase(comm, (UInt16)(0xFFFF - bank));

            return command.Execute();
        }
    }
}
