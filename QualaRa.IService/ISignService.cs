using QualaRa.Model;

namespace QualaRa.IService
{
    /// <summary>
    /// Keeps the device info from registration and signs the MQTT login with it.
    /// </summary>
    public interface ISignService
    {
        void SaveSign(DeviceInfo deviceInfo);

        bool TryGetSign(out string clientId, out string userName, out string password, out string productKey);

        bool TryGetDeviceInfo(out string productKey, out string deviceName);
    }
}
