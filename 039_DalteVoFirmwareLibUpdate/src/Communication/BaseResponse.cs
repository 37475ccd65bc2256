using DalteVo.Firmware.LibFiles;

namespace DalteVo.Firmware.LibUpdate.Communication
{
    public class BaseResponse : ICommunicationResponse
    {
        public BaseResponse(FailureCode errorCode, byte regAddress, byte[] data, byte[] busData)
        {
            ErrorCode = errorCode;
            RegAddress = regAddress;
            Data = data;
            BusData = busData;
        }


        /// <summary>
        /// Was the command a success
        /// </summary>
        public bool Success => ErrorCode == FailureCode.None;

        public FailureCode ErrorCode { get; }
        public byte RegAddress { get; }
        public byte[] Data { get; }
        public byte[] BusData { get; }


        public override string ToString()
        {
            return $"error: {ErrorCode} - register: {RegAddress:X2} - length: {Data?.Length ?? 0} - data: {string.Join("", Data.ToAsciiString(":", "null"))}";
        }
    }
}
