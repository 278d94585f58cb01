/*
 * Looks for the serial on attached HID devices with a fixed vendor and product ID. Each device in
 * turn gets command 0x102 with 16 zero bytes, and the first successful reply is returned as UTF-8
 * text; otherwise the result is null.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using HidSharp;

namespace QualaRa.Usb.Hid;

/// <summary>
/// HID管理
/// </summary>
internal static class HidManager
{
    public static async Task<string> GetSnFromHidAsync()
    {
        var devices = DeviceList.Local.GetHidDevices(vendorID: 6790, productID: 57360);
        foreach (var item in devices)
        {
            if (item.TryOpen(out var stream))
            {
                try
                {
                    var (read, data) = await stream.WriteAndReadAsync(0x102, new byte[16]).ConfigureAwait(false);
                    if (read)
                    {
                        return Encoding.UTF8.GetString(GetValidReceiveData(data));
                    }
                }
                catch (Exception exception)
                {
                    Log.Common.LogHelper.Error(exception, true);
                }
                finally 
                {
                    // Runs after a return as well, so every opened stream is disposed.
                    await stream.DisposeAsync().ConfigureAwait(false);
                }
            }

            // Reached only when a device could not be opened or gave no usable reply.
            await Task.Delay(100).ConfigureAwait(false);
        }

        return null;
    }

    private static byte[] GetValidReceiveData(byte[] buffer)
    {
        int countEmpty = 0;
        for (int i = buffer.Length - 1; i >= 0; i--)
        {
            if (buffer[i] > 0)
            {
                break;
            }

            countEmpty++;
        }

        // Keeps the bytes up to the last nonzero one, so {0x41,0x42,0,0} gives {0x41,0x42}; an
        // all-zero payload gives an empty string.
        countEmpty = buffer.Length - countEmpty;

        return buffer[..countEmpty];
    }
}
