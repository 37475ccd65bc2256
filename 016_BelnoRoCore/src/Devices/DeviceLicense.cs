using System.Text;

namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// The licence read from a tester: its name, whether one is set and whether it is damaged,
    /// its special features and the ratings it allows.
    /// </summary>
    public class DeviceLicense
    {
        public DeviceLicense(byte[] name, bool isSet, bool isCorrupted, SpecialFeatures features, DeviceRatings ratings)
        {
            // The name is stored zero padded in the device.
            Name = Encoding.ASCII.GetString(name ?? new byte[0]).TrimEnd('\0');
            IsSet = isSet;
            IsCorrupted = isCorrupted;
            Features = features;
            Ratings = ratings;
        }

        /// <summary>
        /// No licence: not set, so DeviceManager reports it.
        /// </summary>
        public static DeviceLicense CreateEmptyLicense() => new DeviceLicense(null, false, false, SpecialFeatures.None, DeviceRatings.CreateEmptyDeviceRating());

        public string Name { get; }
        public bool IsSet { get; }
        public bool IsCorrupted { get; }
        public SpecialFeatures Features { get; }
        public DeviceRatings Ratings { get; }
    }
}
