/*
 * Reads a dongle serial as an ANSI string through the 64-bit or 32-bit native API, chosen by
 * pointer size, after probing for a dongle; it returns null when none answers.
 */
using System;
using System.Runtime.InteropServices;

namespace QualaRa.Usb.Dog;

/// <summary>
/// 加密狗管理
/// </summary>
public static class SecretDogManager
{
	public static readonly bool IsWin64 = IntPtr.Size == 8;
	
	/// <summary>
	/// 检查是否含有加密狗
	/// </summary>
	/// <returns></returns>
	private static bool CheckHasDog()
	{
		int hardwareValue = -1;
		if (IsWin64)
		{
			hardwareValue = SecretDogApiWin64.IsEncodeProfVer();
		}
		else
		{
			hardwareValue = SecretDogApiWin32.IsEncodeProfVer();
		}
		return hardwareValue != -1;
	}

	public static string GetDogNumber()
	{
		if (!CheckHasDog())
		{
			return null;
		}
		
		var ret = IntPtr.Zero;
		int rInt = 0;
		if (IsWin64)
		{
			ret = SecretDogApiWin64.GetDogInfoRet(3, ref rInt);
		}
		else
		{
			ret = SecretDogApiWin32.GetDogInfoRet(3, ref rInt);
		}
		
		// A zero pointer gives null here; the count returned in rInt is not used.
		return Marshal.PtrToStringAnsi(ret);
	}
}
