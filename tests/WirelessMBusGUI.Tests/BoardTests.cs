using System;
using System.IO;
using System.Linq;
using Xunit;
using B = WirelessMBusGUI.WMBusSDKInterface;

namespace WirelessMBusGUI.Tests
{
    // The board's DLL stand-in (stubs/USB_WMBUS_SDK, built as a shared object next to the tests),
    // called through the program's own declarations with the buffer sizes and layouts its callers use.
    public class BoardTests
    {
        static byte[] Get(Func<byte[], uint> get, int size)
        {
            var b = new byte[size];
            Assert.Equal(0u, get(b));
            return b;
        }

        // Sets v at byte `at` of a request of `size` bytes, then reads it back from the same bytes.
        static void RoundTrip(Func<byte[], uint> set, Func<byte[], uint> get, int size, int at, params byte[] v)
        {
            var b = new byte[size];
            v.CopyTo(b, at);
            Assert.Equal(0u, set(b));
            Assert.Equal(v, Get(get, size)[at..(at + v.Length)]);
        }

        // day, month, yy, [0,] second, minute, hour
        static DateTime Clock(byte[] b, int at, int gap = 1) =>
            new(2000 + b[at + 2], b[at + 1], b[at], b[at + 5 + gap], b[at + 4 + gap], b[at + 3 + gap]);

        static void Near(DateTime expected, DateTime actual) =>
            Assert.InRange((actual - expected).TotalSeconds, 0, 5);

        static byte[] Le(int v) => BitConverter.GetBytes(v);

        [Fact]
        public void RoleAndModeAreOneStateBehindEveryPath()
        {
            Assert.Equal(0u, B.WMBUSAPI_Open());
            Assert.Equal(0u, B.WMBUSAPI_SetWMBusDeviceType(new byte[] { 4, 0, 0, 0 }));
            Assert.Equal(0u, B.WMBUSAPI_SetWMBusDeviceMode(new byte[] { 1, 0, 0, 0, 0 }));
            Assert.Equal(0u, B.WMBUSAPI_SetWMBusMode(new byte[] { 5, 7, 0, 0, 0, 0, 0, 0, 0, 0 }));

            Assert.Equal(4, Get(B.WMBUSAPI_GetWMBusDeviceType, 10)[0]);
            Assert.Equal(1, Get(B.WMBUSAPI_GetWMBusDeviceMode, 10)[0]);
            Assert.Equal(new byte[] { 5, 7 }, Get(B.WMBUSAPI_GetWMBusMode, 10)[..2]);
            Assert.Equal(new byte[] { 0x10, 4, 1, 5, 7, 0 }, Get(B.WMBUSAPI_GetCapability, 64)[..6]);
            Assert.Equal(new byte[] { 4, 1, 5, 7 }, Get(B.WMBUSAPI_GetBoardControlConfig, 200)[..4]);
            // The parameter Gets echo device type and WM-Bus mode in [0] and [1].
            Assert.Equal(new byte[] { 4, 5 }, Get(B.WMBUSAPI_GetWmBusRSSI, 10)[..2]);
        }

        [Fact]
        public void EachSetIsReadBackByItsGet()
        {
            RoundTrip(B.WMBUSAPI_SetWmBusRfPower, B.WMBUSAPI_GetWmBusRfPower, 10, 2, Le(-125));
            RoundTrip(B.WMBUSAPI_SetDataTimeIntervals, B.WMBUSAPI_GetDataTimeIntervals, 10, 2, 0x10, 0x0E, 0, 0, 30, 0, 0, 0);
            RoundTrip(B.WMBUSAPI_SetWMBusRespIntervals, B.WMBUSAPI_GetWMBusRespIntervals, 64, 2, 0x34, 0x12);
            RoundTrip(B.WMBUSAPI_SetPrePostAmble_Length, B.WMBUSAPI_GetPrePostAmble_Length, 10, 2, 0x40, 0x02, 8);
            RoundTrip(B.WMBUSAPI_SetWmBusRSSI, B.WMBUSAPI_GetWmBusRSSI, 10, 2, Le(-90));
            RoundTrip(B.WMBUSAPI_SetBoardMfgID, B.WMBUSAPI_GetBoardMfgID, 10, 0, 0x1A, 0x2B, 0x12, 0x34, 0x56, 0x78, 0x21, 0x07);
            RoundTrip(B.WMBUSAPI_SetEncryptKey, B.WMBUSAPI_GetEncryptKey, 64, 8,
                Enumerable.Range(0x40, 16).Select(i => (byte)i).Append((byte)2).ToArray());
            RoundTrip(B.WMBUSAPI_SetSerialPortParam, B.WMBUSAPI_GetSerialPortParam, 64, 0, 0x80, 0x25, 0, 0, 1, 2);
            RoundTrip(B.WMBUSAPI_SetSleepModeConfig, B.WMBUSAPI_GetSleepModeConfig, 10, 0, 2);
            RoundTrip(B.WMBUSAPI_Set_TRX_CALIB_DATA, B.WMBUSAPI_Get_TRX_CALIB_DATA, 20, 2,
                new[] { 20000f, -1500f, 38400f, 0.5f }.SelectMany(BitConverter.GetBytes).ToArray());
            RoundTrip(B.WMBUSAPI_SetBoardLEDRSSIConfig, B.WMBUSAPI_GetBoardLEDRSSIConfig, 10, 0, 5);
            RoundTrip(B.WMBUSAPI_SetFrameFormat, B.WMBUSAPI_GetFrameFormat, 10, 0, 1);

            var t = new byte[64];
            var when = new DateTime(2031, 2, 24, 13, 14, 15);
            new byte[] { 24, 2, 31, 0, 15, 14, 13 }.CopyTo(t, 0);
            Assert.Equal(0u, B.WMBUSAPI_SetTime(t));
            Near(when, Clock(Get(B.WMBUSAPI_GetTime, 64), 0));
        }

        [Fact]
        public void ControlBlockHoldsTheSettingsOfThePairs()
        {
            var cc = new byte[200];
            new byte[] { 3, 0, 8, 4 }.CopyTo(cc, 0);                      // router, data, N2, channel 4
            Le(-55).CopyTo(cc, 4);
            Le(900).CopyTo(cc, 8);
            Le(30).CopyTo(cc, 12);
            new byte[] { 28, 2, 30, 0, 59, 59, 23 }.CopyTo(cc, 16);
            new byte[] { 0xF4, 1, 96, 0, 6, 0x12, 0x34, 0x11, 0x22, 0x33, 0x44, 1, 3 }.CopyTo(cc, 24);
            Enumerable.Range(0x10, 16).Select(i => (byte)i).ToArray().CopyTo(cc, 37);
            cc[53] = 1;
            Le(57600).CopyTo(cc, 55);
            cc[59] = 1; cc[60] = 2; cc[61] = 0x85;                        // Type B, LED, RSSI
            Assert.Equal(0u, B.WMBUSAPI_SetBoardControlConfig(cc));

            var back = Get(B.WMBUSAPI_GetBoardControlConfig, 200);
            Assert.Equal(cc[..16], back[..16]);
            Assert.Equal(cc[24..], back[24..]);
            Near(new DateTime(2030, 2, 28, 23, 59, 59), Clock(back, 16));
            Near(new DateTime(2030, 2, 28, 23, 59, 59), Clock(Get(B.WMBUSAPI_GetTime, 64), 0));

            Assert.Equal(3, Get(B.WMBUSAPI_GetWMBusDeviceType, 10)[0]);
            Assert.Equal(new byte[] { 8, 4 }, Get(B.WMBUSAPI_GetWMBusMode, 10)[..2]);
            Assert.Equal(cc[4..8], Get(B.WMBUSAPI_GetWmBusRfPower, 10)[2..6]);
            Assert.Equal(cc[8..16], Get(B.WMBUSAPI_GetDataTimeIntervals, 10)[2..10]);
            Assert.Equal(cc[24..26], Get(B.WMBUSAPI_GetWMBusRespIntervals, 64)[2..4]);
            Assert.Equal(cc[26..29], Get(B.WMBUSAPI_GetPrePostAmble_Length, 10)[2..5]);
            Assert.Equal(cc[29..37], Get(B.WMBUSAPI_GetBoardMfgID, 10)[..8]);
            Assert.Equal(cc[37..54], Get(B.WMBUSAPI_GetEncryptKey, 64)[8..25]);
            Assert.Equal(cc[55..61], Get(B.WMBUSAPI_GetSerialPortParam, 64)[..6]);
            Assert.Equal(cc[61], Get(B.WMBUSAPI_GetBoardLEDRSSIConfig, 10)[0]);
            Assert.Equal(1, Get(B.WMBUSAPI_GetFrameFormat, 10)[0]);

            // The other way: the single Sets change the block; the settings byte carries the frame type.
            Assert.Equal(0u, B.WMBUSAPI_SetBoardLEDRSSIConfig(new byte[] { 0x82, 0, 0, 0, 0, 0, 0, 0, 0, 0 }));
            Assert.Equal(1, Get(B.WMBUSAPI_GetFrameFormat, 10)[0]);
            Assert.Equal(0u, B.WMBUSAPI_SetFrameFormat(new byte[10]));
            Assert.Equal(0u, B.WMBUSAPI_SetWmBusRfPower(new byte[] { 0, 0, 100, 0, 0, 0, 0, 0, 0, 0 }));
            back = Get(B.WMBUSAPI_GetBoardControlConfig, 200);
            Assert.Equal(0x42, back[61]);
            Assert.Equal(Le(100), back[4..8]);
        }

        static byte[] Meter(byte op, byte group, ulong id, byte keyType = 0)
        {
            var b = new byte[64];
            b[0] = op; b[1] = group;
            BitConverter.GetBytes(id).CopyTo(b, 2);
            b[10] = (byte)id; b[11] = 0xAB; b[27] = keyType;
            return b;
        }

        static int Count(int group)
        {
            var b = new byte[4];
            Assert.Equal(0u, B.WMBUSAPI_GetGroupAttr(b, group));
            return b[1];
        }

        static byte[] Record(ulong id)
        {
            int n = Count(0);
            var b = new byte[62 * n];
            Assert.Equal(0u, B.WMBUSAPI_ReadMeterData(b, n));
            return b.Chunk(62).Single(r => BitConverter.ToUInt64(r, 3) == id);
        }

        static void Op(byte[] request) => Assert.Equal(0u, B.WMBUSAPI_AddUpdateMeter(request));

        [Fact]
        public void MetersAreAddedUpdatedSelectedDeletedAndGrouped()
        {
            const ulong a = 0x1A2B123456780107, b = 0x1A2B123456780203, c = 0x1A2B123456780304;
            int before = Count(0);
            Op(Meter(0, 0x21, a)); Op(Meter(0, 0x21, b)); Op(Meter(0, 0x22, c));
            Assert.Equal((before + 3, 2, 1), (Count(0), Count(0x21), Count(0x22)));

            Op(Meter(2, 0x22, b, keyType: 1));
            Assert.Equal((before + 3, 1, 2), (Count(0), Count(0x21), Count(0x22)));
            var members = new byte[200];
            B.WMBUSAPI_GetGroupMembers(members, 0x22, 1);
            Assert.Equal(new[] { b, c, 0UL }, members.Chunk(8).Take(3).Select(m => BitConverter.ToUInt64(m)));
            var rec = Record(b);
            Assert.Equal(new byte[] { 0x22, 3 }, new[] { rec[2], rec[11] });

            var sel = Meter(3, 0, b);
            Op(sel);
            sel[0] = 0;
            var attr = new byte[62];
            sel[..62].CopyTo(attr, 0);
            Assert.Equal(0u, B.WMBUSAPI_ReadAttriAddUpdateMeter(attr));
            Assert.Equal(Meter(2, 0x22, b, keyType: 1)[1..28], attr[1..28]);

            Op(Meter(1, 0, b));
            Assert.Equal((before + 2, 1), (Count(0), Count(0x22)));
            Assert.NotEqual(0u, B.WMBUSAPI_ReadAttriAddUpdateMeter(attr));
            Op(Meter(1, 0, a)); Op(Meter(1, 0, c));
            Assert.Equal(before, Count(0));
        }

        [Fact]
        public void TrafficFileFeedsTheSnifferOnceAndTheMeterReadings()
        {
            const ulong id = 0x1A2B123456780199;
            const string frame = "1D44AE0C785634120107A1B27A0102030405060708C3D4";
            var buf = new byte[200];
            try
            {
                Op(Meter(0, 0, id));
                while (Poll(buf) == 2) { }                               // frames left by earlier runs
                var now = DateTime.Now.AddSeconds(-1);
                File.AppendAllText("wmbus_traffic.txt", $"F {frame} 200\nM {id:X} -72.5 2 1234.5 m3\n");

                Assert.Equal(2, Poll(buf));
                Assert.Equal(30, buf[1]);
                Assert.Equal(0u, B.WMBUSAPI_GetWMBusFrame(buf, 30));
                Assert.Equal(Convert.FromHexString(frame), buf[..23]);
                Near(now, Clock(buf, 23, 0));
                Assert.Equal(200, buf[29]);
                Assert.Equal(0, Poll(new byte[200]));

                var rec = Record(id);
                Near(now, Clock(rec, 12, 0));
                Assert.Equal("1234.5 m3", System.Text.Encoding.ASCII.GetString(rec[18..57]).TrimEnd('\0'));
                Assert.Equal((-725, 2), (BitConverter.ToInt32(rec, 57), (int)rec[61]));
            }
            finally
            {
                Op(Meter(1, 0, id));
                File.Delete("wmbus_traffic.txt");
            }
        }

        static int Poll(byte[] b)
        {
            Assert.Equal(0u, B.WMBUSAPI_PollForEvent(b));
            return b[0];
        }
    }
}
