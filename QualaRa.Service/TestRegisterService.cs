/*
 * Registration that ignores both inputs and always completes at once with success and fixed
 * literal device credentials, making no network call.
 */
using System.Threading.Tasks;
using QualaRa.IService;
using QualaRa.Model;

namespace QualaRa.Service
{
	public class TestRegisterService : IRegisterService
	{
		public Task<(bool,DeviceInfo)> Register(string sn,string computerId)
		{
			return Task.FromResult((true, new DeviceInfo {
				 DeviceName = "YOUR_DEVICE_NAME",DeviceSecret = "YOUR_DEVICE_SECRET",ProductKey = "YOUR_PRODUCT_KEY"
			}));
		}
	}
}
