/*
 * Caches device credentials and turns them into MQTT connection values signed with HMAC-SHA256.
 * SaveSign must run before TryGetSign or TryGetDeviceInfo can succeed. Each sign call builds a
 * fresh millisecond timestamp, so two calls give different client ids and passwords.
 */
using System;
using QualaRa.Common;
using QualaRa.IService;
using QualaRa.Model;
using System.Security.Cryptography;
using System.Text;

namespace QualaRa.Service
{
	public class MqttSignService : ISignService
	{
		private const string ProductKeyKey = nameof(MqttSignService) + "_" + nameof(ProductKeyKey);
		private const string DeviceNameKey = nameof(MqttSignService) + "_" + nameof(DeviceNameKey);
		private const string DeviceSecretKey = nameof(MqttSignService) + "_" + nameof(DeviceSecretKey);
		public void SaveSign(DeviceInfo deviceInfo)
		{
			CacheHelper.Set(ProductKeyKey, deviceInfo.ProductKey, 0);
			CacheHelper.Set(DeviceNameKey, deviceInfo.DeviceName, 0);
			CacheHelper.Set(DeviceSecretKey, deviceInfo.DeviceSecret, 0);
		}

		public bool TryGetSign(out string clientId, out string userName, out string password, out string productKey)
		{
			// The lookups short-circuit, so all three keys must be cached. On failure, productKey
			// keeps whatever the cache lookup set, while the other outputs become null.
			if (CacheHelper.TryGet<string>(ProductKeyKey, out productKey) && CacheHelper.TryGet<string>(DeviceNameKey, out var deviceName) && CacheHelper.TryGet<string>(DeviceSecretKey, out var deviceSecret))
			{
				return Calc(productKey, deviceName, deviceSecret, out clientId, out userName, out password);
			}
			clientId = null;
			userName = null;
			password = null;
			return false;
		}

		public bool TryGetDeviceInfo(out string productKey, out string deviceName)
		{
			if (CacheHelper.TryGet<string>(ProductKeyKey, out productKey) && CacheHelper.TryGet<string>(DeviceNameKey, out deviceName))
			{
				return true;
			}
			productKey = null;
			deviceName = null;
			return false;
		}

		private static bool Calc(string productKey, string deviceName, string deviceSecret, out string clientId, out string userName, out string password)
		{
			// For deviceName d1 and productKey pk, userName is d1&pk and the signed text is
			// clientIdpk.d1deviceNamed1productKeypktimestamp followed by the timestamp digits.
			userName = deviceName + "&" + productKey;
			// Milliseconds since the Unix epoch in UTC, written as decimal digits; the same value
			// goes into both the signed text and the client id.
			var timestamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
			var signstr = "clientId" + productKey + "." + deviceName + "deviceName" + deviceName + "productKey" + productKey + "timestamp" + timestamp;
			password = HmacSha256(signstr, deviceSecret);
			clientId = productKey + "." + deviceName + "|timestamp=" + timestamp + ",_v=paho-c#-1.0.0,securemode=2,signmethod=hmacsha256|";
			return true;
		}

		private static string HmacSha256(string plainText, string key)
		{
			var encoding = new UTF8Encoding();
			var textBytes = encoding.GetBytes(plainText);
			var keyBytes = encoding.GetBytes(key);

			var hash = new HMACSHA256(keyBytes);
			var hashBytes = hash.ComputeHash(textBytes);

			// Uppercase hex with the dashes removed, giving 64 characters for the 32-byte hash.
			return BitConverter.ToString(hashBytes).Replace("-", string.Empty);
		}
	}
}
