using System.Net.NetworkInformation;

namespace BelnoRo.Logic
{
    public static class WebHelpers
    {
        public static bool HasInternetConnection => NetworkInterface.GetIsNetworkAvailable();
    }
}
