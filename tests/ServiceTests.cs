/*
 * Covers two services. MqttSignService keeps device credentials and builds a timestamped,
 * HMAC-signed MQTT login from them. ConfigService stores the serial number, computer id and task
 * list on disk, where a second instance reads them back. Both classes share process-wide state
 * with other tests, so they run in the serial "App state" collection.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Log.Common.Log4Net;
using QualaRa.Model;
using QualaRa.Service;
using Xunit;

namespace QualaRa.Tests
{
    [Collection(AppStateCollection.Name)]
    public class ServiceTests
    {
        [Fact]
        public void MqttSign_SignsTheLoginWithTheDeviceSecret()
        {
            var sign = new MqttSignService();
            // A DeviceInfo with no fields set clears any stored sign, and TryGetSign then reports
            // failure.
            sign.SaveSign(new DeviceInfo());
            Assert.False(sign.TryGetSign(out _, out _, out _, out _));

            sign.SaveSign(new DeviceInfo { ProductKey = "pk", DeviceName = "dn", DeviceSecret = "secret" });
            Assert.True(sign.TryGetSign(out var clientId, out var userName, out var password, out var productKey));

            Assert.Equal("pk", productKey);
            // The user name is the device name, an ampersand, then the product key.
            Assert.Equal("dn&pk", userName);
            // The client id embeds the product key and device name joined by a dot, plus a
            // Unix-millisecond timestamp that is captured here to rebuild the signature.
            var match = Regex.Match(clientId, @"^pk\.dn\|timestamp=(\d+),_v=paho-c#-1\.0\.0,securemode=2,signmethod=hmacsha256\|$");
            Assert.True(match.Success, clientId);
            var timestamp = match.Groups[1].Value;
            // The password is the uppercase hex HMAC-SHA256 of the key/value pairs clientId,
            // deviceName, productKey and timestamp, concatenated with no separators. It is keyed
            // with the device secret, and clientId here is only "pk.dn", not the full client id.
            var expected = HMACSHA256.HashData(Encoding.UTF8.GetBytes("secret"),
                Encoding.UTF8.GetBytes($"clientIdpk.dndeviceNamednproductKeypktimestamp{timestamp}"));
            Assert.Equal(Convert.ToHexString(expected), password);
            // The timestamp has to fall within the minute before this check, in milliseconds.
            Assert.InRange(long.Parse(timestamp), DateTimeOffset.UtcNow.AddMinutes(-1).ToUnixTimeMilliseconds(), DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        }

        [Fact]
        public void Config_KeepsTheSnAndMakesTheComputerIdOnce()
        {
            TestEnvironment.ResetConfig();
            var log = new Log4NetLog();
            var config = new ConfigService(log);
            // A fresh config reads a missing SN as an empty string, not null.
            Assert.Equal("", config.GetSn());

            config.SaveSn("SN-1");
            config.SaveSn("SN-2");
            var computerId = config.GetComputerId();

            // A new instance has to reread from disk, so both the SN and the generated computer id
            // survive it unchanged.
            var again = new ConfigService(log);
            Assert.Equal("SN-2", again.GetSn());
            Assert.False(string.IsNullOrEmpty(computerId));
            Assert.Equal(computerId, again.GetComputerId());
        }

        [Fact]
        public void Config_RemoveTaskWithoutTaskFileFailsAndUnreadableFileReadsEmpty()
        {
            TestEnvironment.ResetConfig();
            var config = new ConfigService(new Log4NetLog());
            var task = new TaskInfo { Id = "a", Name = "a", ShutDownTime = DateTime.Now.AddHours(1) };
            // Removing a task fails when no task file has been written yet.
            Assert.False(config.RemoveTask(task));

            var taskFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElleTia", "QualaRa", "TaskInfo.json");
            File.WriteAllText(taskFile, "not json");
            // Unparsable JSON reads as an empty list rather than throwing, and the next AddTask
            // replaces the file with just that task.
            Assert.Empty(config.GetTaskInfos());
            config.AddTask(task);
            Assert.Equal(new[] { "a" }, System.Linq.Enumerable.Select(config.GetTaskInfos(), m => m.Id));
        }
    }
}
