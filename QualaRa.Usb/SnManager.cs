/*
 * Resolves the serial from the HID device first and falls back to the dongle when that yields null
 * or an empty string. Any exception from either path is logged and turned into null.
 */
using System;
using System.Threading.Tasks;
using QualaRa.Usb.Dog;
using QualaRa.Usb.Hid;

namespace QualaRa.Usb;

/// <summary>
/// SN码管理器
/// </summary>
public static class SnManager
{
    /// <summary>
    /// 获取SN
    /// </summary>
    /// <returns></returns>
    public static async Task<string> GetSnAsync()
    {
        try
        {
            string sn = await GetSnFromHidAsync();
            if (!string.IsNullOrEmpty(sn))
            {
                return sn;
            }
            Log.Common.LogHelper.Info("没有从hid中查找到设备，改从加密狗中查找");
            return await GetSnFromSecretDogAsync();
        }
        catch (Exception ex)
        {
            Log.Common.LogHelper.Error(ex, true);
            return null;
        }
    }

    /// <summary>
    /// 从HID中获取SN
    /// </summary>
    /// <returns></returns>
    private static Task<string> GetSnFromHidAsync()
    {
        return HidManager.GetSnFromHidAsync();
    }

    /// <summary>
    /// 从加密狗中获取SN
    /// </summary>
    /// <returns></returns>
    private static Task<string> GetSnFromSecretDogAsync()
    {
        // The dongle lookup makes synchronous native calls, so it runs on the thread pool to keep
        // the caller's thread free.
        return Task.Run(SecretDogManager.GetDogNumber);
    }
}
