/*
 * Tests the HID request/response exchange and the serial number lookup. ReportStream records each
 * report WriteAndReadAsync writes and answers with reports built by Answer. The checks cover the
 * frame's bytes, retries on a busy status, and rejection of a wrong header, a wrong command or an
 * empty read. The class runs in the shared collection because PlugKey writes secretdog.sn into the
 * process's base directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using QualaRa.Usb;
using QualaRa.Usb.Hid;
using Xunit;

namespace QualaRa.Tests
{
    [Collection(AppStateCollection.Name)]
    public class UsbTests
    {
        /// <summary>
        /// A HID report stream that records each written report and answers with the next queued
        /// report (an empty one reads as nothing).
        /// </summary>
        private class ReportStream : Stream
        {
            /// <summary>
            /// Each entry is a fresh array, so reuse of the caller's buffer cannot alter what was
            /// recorded.
            /// </summary>
            public readonly List<byte[]> Written = new List<byte[]>();
            private readonly Queue<byte[]> _answers;

            public ReportStream(params byte[][] answers)
            {
                _answers = new Queue<byte[]>(answers);
            }

            public override void Write(byte[] buffer, int offset, int count) => Written.Add(buffer.Skip(offset).Take(count).ToArray());

            public override int Read(byte[] buffer, int offset, int count)
            {
                // Reading past the queued answers throws, so an unexpected extra retry makes the
                // test fail.
                var answer = _answers.Dequeue();
                Array.Copy(answer, 0, buffer, offset, answer.Length);
                // Returning the answer's length lets an empty answer read as zero bytes.
                return answer.Length;
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }

        /// <summary>
        /// A device report: length byte, then header, command, status, payload and checksum.
        /// </summary>
        private static byte[] Answer(string header, int cmd, byte status, string payload)
        {
            // For example, Answer("ZGL", 0x102, 0, "QRK-0001") builds a 15-byte frame: 3 header
            // bytes, the command as 0x01 0x02, the status, 8 payload bytes and 0x7F.
            var frame = Encoding.ASCII.GetBytes(header).Concat(new[] { (byte)(cmd >> 8), (byte)cmd, status })
                .Concat(Encoding.ASCII.GetBytes(payload)).Concat(new byte[] { 0x7F }).ToArray();
            var report = new byte[32];
            // Index 0 stays zero, the length goes at index 1, and the frame starts at index 2.
            report[1] = (byte)frame.Length;
            frame.CopyTo(report, 2);
            return report;
        }

        [Fact]
        public async Task Hid_WritesTheFrame_AcceptsTheAnswer_RetriesABusyStatus()
        {
            // The first answer has busy status 1, so the request is sent again; the second answer,
            // with status 0, carries the payload.
            var stream = new ReportStream(Answer("ZGL", 0x102, 1, ""), Answer("ZGL", 0x102, 0, "QRK-0001"));
            var (read, data) = await stream.WriteAndReadAsync(0x102, new byte[16]);

            Assert.True(read);
            Assert.Equal("QRK-0001", Encoding.ASCII.GetString(data));
            var expected = new byte[32];
            // The written length is 22: five header and command bytes at indexes 2 to 6, sixteen
            // zero data bytes at 7 to 22, and one final byte, 0x03, at index 23.
            expected[1] = 22;
            new byte[] { 0x59, 0x49, 0x4E, 0x01, 0x02 }.CopyTo(expected, 2);
            expected[23] = 0x03;
            Assert.Equal(2, stream.Written.Count);
            // The retry resends exactly the same report.
            Assert.All(stream.Written, frame => Assert.Equal(expected, frame));

            var busy = new ReportStream(Enumerable.Range(0, 5).Select(_ => Answer("ZGL", 0x102, 1, "")).ToArray());
            // After five busy answers in a row, the exchange gives up and returns false.
            Assert.False((await busy.WriteAndReadAsync(0x102, new byte[16])).Item1);
            Assert.Equal(5, busy.Written.Count);
        }

        [Fact]
        public async Task Hid_RejectsAnotherHeaderOrCommandOrNoAnswer()
        {
            foreach (var answer in new[] { Answer("YIN", 0x102, 0, "QRK"), Answer("ZGL", 0x103, 0, "QRK"), new byte[0] })
            {
                var stream = new ReportStream(answer);
                var (read, data) = await stream.WriteAndReadAsync(0x102, new byte[16]);
                Assert.False(read);
                Assert.Null(data);
                // A rejected answer is not retried; only the one request is written.
                Assert.Single(stream.Written);
            }
        }

        [Fact]
        public async Task SnManager_ReadsTheDongleKey()
        {
            // The serial is written to secretdog.sn in the base directory, and passing null
            // deletes the file, after which no serial is read.
            TestEnvironment.PlugKey("QRK-0002");
            Assert.Equal("QRK-0002", await SnManager.GetSnAsync());
            TestEnvironment.PlugKey(null);
            Assert.Null(await SnManager.GetSnAsync());
        }
    }
}
