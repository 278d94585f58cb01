using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace QualaRa.Usb.Dog;

/// <summary>
/// 64位加密狗API
/// </summary>
[SuppressUnmanagedCodeSecurity]
public class SecretDogApiWin64
{
    /// <summary>
    /// 动态链接库文件
    /// </summary>
    public const string DLL_FILE_NAME = "Encrypt64";
    
    ///// <summary>
    ///// 用随机数校验XML加密狗
    ///// </summary>
    ///// <returns>硬件值</returns>
    [DllImport($"{DLL_FILE_NAME}", EntryPoint = "IsEncodeProfVer")]
    public static extern int IsEncodeProfVer();

    ///// <summary>
    ///// 校正指定的加密狗的随机数 xml标准加密狗
    ///// </summary>
    ///// <param name="number"> 出厂序列号（必须）</param>
    ///// <param name="type">信息类型（1-Profession版本信息 2-生成随机数）</param>
    ///// <returns>校正后的硬件值</returns>
    [DllImport($"{DLL_FILE_NAME}", EntryPoint = "GetEncodeProfVerInfo")]
    public static extern int GetEncodeProfVerInfo(string number, int type = 0);

    /// <summary>
    /// 获取加密狗信息  弃用，字符串超过65535(0xFFFF)会出错
    /// </summary>
    /// <param name="number"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    [DllImport($"{DLL_FILE_NAME}", EntryPoint = "GetDogInfo")]
    public static extern int GetDogInfo(StringBuilder number, int type = 0);

    /// <summary>
    /// 设备扫描指定类型加密狗，获取加密狗信息  弃用，字符串超过65535(0xFFFF)会出错
    /// </summary>
    /// <param name="t">存储序列号的数组</param>
    /// <param name="type">传入的产品类型</param>
    /// <returns>已扫描到设备的个数(返回0表示未扫描到)</returns>
    [DllImport($"{DLL_FILE_NAME}", EntryPoint = "GetDogInfoPtr", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetDogInfoPtr([MarshalAs(UnmanagedType.LPStr)] StringBuilder t, int type = 0);

    /// <summary>
    /// 取指定类型加密狗
    /// </summary>
    /// <param name="type">读取指定类型加密狗的产品号</param>
    /// <param name="rInt">读取到的加密狗个数</param>
    /// <returns>读取的加密狗产品号</returns>
    [DllImport($"{DLL_FILE_NAME}", EntryPoint = "GetDogInfoRet", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetDogInfoRet(int type, ref int rInt);
}
