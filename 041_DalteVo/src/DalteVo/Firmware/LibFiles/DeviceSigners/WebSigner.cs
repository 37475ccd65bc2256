/*
 * Sends signing to a web interface: the request is serialized to UTF-8 and sent with the device
 * type and CPU id, and the reply is deserialized into a SignResult.
 */
using DalteVo.Firmware.LibFiles.WebData;
using DalteVo.Firmware.LibFiles.WebData.Data;

namespace DalteVo.Firmware.LibFiles.DeviceSigners
{
    public class WebSigner : ISignInterface
    {
        private readonly IWebInterface _iface;
        public WebSigner(IWebInterface iface)
        {
            _iface = iface;
        }

        public SignResult SignDevice(IWebDataCollection config, string cpuId, SigningRequest request, ProductionInfo prodInfo = null)
        {
            var res = _iface.SignDevice(config.ProductionInfo.DeviceType, cpuId, request.SerializeUtf8()).Deserialize<SignResult>();
            // The device is marked final only after the signing call returns; if signing or
            // deserialization throws, this call is skipped.
            _iface.MakeDeviceFinal(config.ProductionInfo.DeviceType, cpuId);
            return res;
        }
    }
}
