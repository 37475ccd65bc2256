/*
 * Signs a device locally: the request's internal and external method names each select a signer
 * through Signers.GetSigner, and both signers sign the same device signature using the
 * configuration's programming parameters.
 */
using DalteVo.Firmware.LibFiles.WebData;
using DalteVo.Firmware.LibFiles.WebData.Data;

namespace DalteVo.Firmware.LibFiles.DeviceSigners
{
    public class LocalSigner :ISignInterface
    {
        public SignResult SignDevice(IWebDataCollection config, string cpuId, SigningRequest request, ProductionInfo prodInfo = null)
        {
            var iSigner = Signers.GetSigner(request.InternalMethod);
            var eSigner = Signers.GetSigner(request.ExternalMethod);

            // The device signature is passed through unchanged, so the result carries the signed
            // data next to both signatures; cpuId and prodInfo are not used here.
            var result = new SignResult
            {
                DeviceSignature = request.DeviceSignature,
                InternalSignature = iSigner.SignDeviceSignature(request.DeviceSignature, config.ProgrammingParam),
                ExternalSignature = eSigner.SignDeviceSignature(request.DeviceSignature, config.ProgrammingParam)
            };
            
            return result;
        }
    }
}
