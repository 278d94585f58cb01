/*
 * Registers a device by posting its serial number and machine id to the web service. It returns
 * the success flag together with the device info from the response.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using QualaRa.IService;
using QualaRa.Model;
using QualaRa.Model.JsonBase;
using QualaRa.ServiceWeb;
using Log.Common;

namespace QualaRa.Service
{
	public class RegisterService:IRegisterService
	{
		private AbstractServiceBase _serviceBase;
		private ILog _log;

		public RegisterService(AbstractServiceBase serviceBase,ILog log)
		{
			_serviceBase = serviceBase;
			_log = log;
		}

		public async Task<(bool,DeviceInfo)> Register(string sn,string computerId)
		{
			var table = new Hashtable();
			table["deviceSN"] = sn;
			table["deviceCode"] = computerId;
			// The callback only logs the response length and passes the text through unchanged for
			// deserialization.
			var resultJson = await _serviceBase.QueryStrPostWebService<Json_ResponseResultBase<DeviceInfo>>("api/wjshardware/register", table,(str)=> {
				_log.Info($"register response received, length {str?.Length ?? 0}");
				return str;
			});
			// Success means Status is Success. Result is returned either way.
			return (resultJson.Status == ResponseStatus.Success,resultJson.Result);
		}
	}
}
