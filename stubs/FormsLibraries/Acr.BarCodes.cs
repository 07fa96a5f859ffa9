// Stand-in for Acr.BarCodes: Read returns what the device's scanner was given (BarCodes.ScannerCode, set by the host);
// Create makes a real QR code PNG with ZXing.Net.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ZXing;
using ZXing.QrCode;

namespace Acr.BarCodes
{
    public enum BarCodeFormat { QrCode }

    public class BarCodeResult
    {
        public BarCodeResult(string code, BarCodeFormat format)
        {
            Code = code;
            Format = format;
        }

        public bool Success => Code != null;
        public string Code { get; }
        public BarCodeFormat Format { get; }
    }

    public class BarCodeCreateConfiguration
    {
        public BarCodeFormat Format { get; set; } = BarCodeFormat.QrCode;
        public string BarCode { get; set; }
        public int Width { get; set; } = 200;
        public int Height { get; set; } = 200;
    }

    public interface IBarCodes
    {
        Task<BarCodeResult> Read();
        Stream Create(BarCodeCreateConfiguration config);
    }

    public class BarCodes : IBarCodes
    {
        public static string ScannerCode;

        public static IBarCodes Instance { get; } = new BarCodes();

        public static void Init(Func<object> getActivity) { }

        /// <summary>
        /// Exchanging ScannerCode with null hands each code out once: a later Read with no new code
        /// gives a null Code and Success false. No scanner view opens, unlike the library.
        /// </summary>
        public Task<BarCodeResult> Read() =>
            Task.FromResult(new BarCodeResult(Interlocked.Exchange(ref ScannerCode, null), BarCodeFormat.QrCode));

        /// <summary>
        /// config.Format is ignored, so the output is always a QR code drawn as a greyscale PNG.
        /// </summary>
        public Stream Create(BarCodeCreateConfiguration config)
        {
            var hints = new Dictionary<EncodeHintType, object> { { EncodeHintType.CHARACTER_SET, "UTF-8" } };
            var m = new QRCodeWriter().encode(config.BarCode, BarcodeFormat.QR_CODE, config.Width, config.Height, hints);
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = 0; y < m.Height; y++)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < m.Width; x++) z.WriteByte(m[x, y] ? (byte)0 : (byte)255);
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, (uint)m.Width);
            BE(ihdr, 4, (uint)m.Height);
            ihdr[8] = 8; // 8-bit greyscale
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            png.Position = 0;
            return png;
        }

        static void BE(byte[] b, int i, uint v)
        {
            b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            BE(b, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
            data.CopyTo(b, 8);
            uint c = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                c ^= b[i];
                for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320 & (uint)-(int)(c & 1));
            }
            BE(b, 8 + data.Length, ~c);
            s.Write(b, 0, b.Length);
        }
    }
}
