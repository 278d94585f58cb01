/*
 * Frames a command for a HID stream, writes it, then reads and checks the reply. The outgoing
 * frame is the header, the big-endian command, the data and a one-byte sum. It is placed from
 * index 2 of a 32-byte packet whose index 1 holds the frame length. A reply is unwrapped the same
 * way, and its header, command and status byte are checked before the payload is returned.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace QualaRa.Usb.Hid;

/// <summary>
/// HidStream扩展
/// </summary>
public static class HidDeviceExtensions
{
    /// <summary>
    /// 读帧头，ZGL
    /// </summary>
    private static readonly byte[] ReadStartBytes = { 0x5A, 0x47, 0x4C };
    
    /// <summary>
    /// 发送帧头，YIN
    /// </summary>
    private static readonly byte[] SendStartBytes = { 0x59, 0x49, 0x4E };

    /// <summary>
    /// 数据包长度
    /// </summary>
    private const int PacketBagLength = 32;
    
    /// <summary>
    /// 向 HID 设备写入数据后读取数据
    /// </summary>
    /// <param name="device"></param>
    /// <param name="cmd"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public static async Task<(bool, byte[])> WriteAndReadAsync(this Stream device, short cmd, byte[] data)
    {
        return await Task.Run(async () =>
        {
            var readBuffer = new byte[100];
            var writeBuffer = GetSendDeviceData(cmd, data);
            var tryTimes = 0;
            bool? isRead;
            byte[] validData;
            // The command is rewritten and reread only when the reply matches but reports a
            // nonzero status, for at most five attempts 200 ms apart. A null check result (short
            // frame, wrong header or wrong command) leaves the loop at once and ends in failure.
            do 
            {
                await device.WriteAsync(writeBuffer);

                // Read() 返回已读取到的数据。此数据可能小于请求数据，可接收的 Byte 数取决于 InputReportByteLength。
                var readLength = await device.ReadAsync(readBuffer);

                if (readLength <= 0)
                {
                    return (false, null);
                }

                isRead = CheckStartDataEquals(readBuffer, ReadStartBytes, cmd, out validData);
                if (isRead == false)
                {
                    tryTimes++;
                    if (tryTimes >= 5)
                    {
                        break;
                    }
                    await Task.Delay(200);
                }
            } while (isRead == false);

            if (isRead != true)
            {
                return (false, null);
            }

            return (true, validData);
        });
    }

    private static byte[] GetSendDeviceData(short cmd, byte[] data)
    {
        // Example: command 0x0102 with 16 zero bytes gives 3 + 2 + 16 + 1 = 22 bytes.
        var buffer = new byte[SendStartBytes.Length + 2 + data.Length + 1];
        Array.Copy(SendStartBytes, 0, buffer, 0, SendStartBytes.Length);

        buffer[SendStartBytes.Length] = (byte)(cmd >> 8);
        buffer[SendStartBytes.Length + 1] = (byte)cmd;
        Array.Copy(data, 0, buffer, SendStartBytes.Length + 2, data.Length);

        int index = buffer.Length - 1;
        // The last byte becomes the sum of the command and data bytes, wrapping modulo 256; for
        // 0x0102 with zero data it is 3.
        foreach (byte t in buffer[SendStartBytes.Length..^1])
        {
            buffer[index] += t;
        }

        return GetAddLengthSendDeviceData(buffer);
    }

    private static byte[] GetAddLengthSendDeviceData(byte[] data)
    {
        var buffer = new byte[PacketBagLength];
        // Frames longer than 30 bytes, that is data longer than 24 bytes, do not fit and make
        // Array.Copy throw.
        Array.Copy(data, 0, buffer, 2, data.Length);
        buffer[1] = (byte)data.Length;
        return buffer;
    }

    private static bool? CheckStartDataEquals(byte[] receiveData, byte[] startData, short cmd, out byte[] validData)
    {
        validData = null;
        byte[] data = GetValidReceiveData(receiveData);
        // A frame holds at least the header, two command bytes, the status byte and the checksum byte.
        if (data?.Length < startData.Length + 4)
        {
            return null;
        }

        int index = 0;
        for (; index < startData.Length; index++)
        {
            if (startData[index] != data[index])
            {
                return null;
            }
        }

        int cmdValue = ((data[index++]) & 0xff) << 8 | (data[index++] & 0xff);
        if (cmdValue != cmd)
        {
            return null;
        }

        if (data[index++] != 0)
        {
            return false;
        }

        // For a 22-byte frame this is 3 header bytes, 2 command bytes and 1 status byte, then 15
        // payload bytes, with the trailing byte left out.
        validData = data[index..^1];

        return true;
    }

    private static byte[] GetValidReceiveData(byte[] data)
    {
        // Byte 1 holds the frame length and the frame starts at byte 2, mirroring the send packet.
        return data[2..(2 + data[1])];
    }
}
