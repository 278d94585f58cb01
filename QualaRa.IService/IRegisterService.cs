using System.Threading.Tasks;
using QualaRa.Model;

namespace QualaRa.IService
{
    /// <summary>
    /// Registers the computer with the platform by the key's SN.
    /// </summary>
    public interface IRegisterService
    {
        Task<(bool, DeviceInfo)> Register(string sn, string computerId);
    }
}
