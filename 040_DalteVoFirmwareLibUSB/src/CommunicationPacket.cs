/*
 * Carries one bootloader read or write and performs it against a WinUSBBootloader. DoCommunication
 * picks the direction from Data: a non-null array is written, otherwise Length bytes are read into
 * Data. With the large block extension, the request is framed as a BlStreamPacket over the bulk
 * pipes and the reply is read into a 512-byte buffer; without it, a vendor control transfer is
 * used. Either way, the outcome is reported through Callback, and errors are first handed to the
 * bootloader's AddException.
 */
using System;
using DalteVo.Firmware.LibUpdate;
using DalteVo.Firmware.LibUpdate.Communication;

namespace DalteVo.Firmware.LibUSB
{
    /// <summary>
    /// Packet for communication with the bootloader. Any read and write interactions with
    /// the bootloader require an instance of this class. The response will be fired with
    /// the given callback.
    /// </summary>
    internal class CommunicationPacket
    {
        /// <summary>
        /// Read form: Data stays null, so DoCommunication takes the read branch and fetches Length
        /// bytes.
        /// </summary>
        public CommunicationPacket(byte address, ushort length, Action<object, ICommunicationResponse> callback)
        {
            Address = address;
            Length = length;
            Callback = callback;
        }

        /// <summary>
        /// Write form: Length stays zero, and the stream header takes its length from Data instead.
        /// </summary>
        public CommunicationPacket(byte address, byte[] data, Action<object, ICommunicationResponse> callback)
        {
            Address = address;
            Data = data;
            Callback = callback;
        }

        public byte Address { get; }

        public ushort Length { get; }
        public byte[] Data { get; private set; }

        public Action<object, ICommunicationResponse> Callback;

        public void DoCommunication(WinUSBBootloader bl)
        {
            try
            {
                if (Data != null)
                {
                    if (bl.UseLargeBlockExtension)
                    {
                        // write
                        var request = new BlStreamPacket(this).RawPacket;
                        // The request is framed as a 16-bit length with the top bit set for
                        // writes, then Address, then Data; for example, Address 5 with 3 bytes
                        // gives 03 80 05 followed by the data on a little-endian machine.
                        bl.Channel.Write(request);
                        var buffer = new byte[512];
                        bl.Channel.Read(ref buffer);
                        var response = new BlStreamPacket(buffer);
                        // The bootloader acknowledges a write with command byte 0; any other value
                        // is thrown and turned into a CommunicationError by the catch below.
                        if (response.CommandResponse != 0)
                        {
                            throw new Exception("Invalid command response");
                        }
                    }
                    else
                    {
                        bl.Channel.SendVendorCommand(Address, Data);
                    }
                }
                else
                {
                    if (bl.UseLargeBlockExtension)
                    {
                        // read
                        var request = new BlStreamPacket(this).RawPacket;
                        bl.Channel.Write(request);
                        var buffer = new byte[512];
                        bl.Channel.Read(ref buffer);
                        var response = new BlStreamPacket(buffer);
                        // A read replaces Data with the reply payload, so the
                        // CommunicationResponse built next carries what was read.
                        Data = response.ReceivedData;
                    }
                    else
                    {
                        Data = bl.Channel.ReadVendorCommand(Address, Length);
                    }
                }

                Callback?.Invoke(bl, new CommunicationResponse(this, FailureCode.None));
            }
            catch (Exception e)
            {
                bl.AddException(e);
                Callback?.Invoke(bl, new CommunicationResponse(this, FailureCode.CommunicationError));
            }
        }
    }

    /// <summary>
    /// response to CommunicationPacket
    /// </summary>
    internal class CommunicationResponse : BaseResponse
    {
        public CommunicationResponse(CommunicationPacket packet, FailureCode errorCode)
            : base(errorCode, packet.Address, packet.Data, packet.Data)
        {
        }
    }
}
