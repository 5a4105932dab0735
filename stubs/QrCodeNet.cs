// Stand-in for the QrCode.Net package, which no registry serves: the members that
// Dal.bi.Login.GetQrImage calls. The encoding is handed on to the QRCoder package; the module
// matrix is drawn at a fixed size with System.Drawing.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using QRCoder;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel { L, M, Q, H }

    public class QrCode
    {
        /// <summary>The dark modules as [row, column], without the quiet zone.</summary>
        public bool[,] Matrix { get; internal set; }
    }

    public class QrEncoder
    {
        private readonly ErrorCorrectionLevel level;

        public QrEncoder(ErrorCorrectionLevel level)
        {
            this.level = level;
        }

        public bool TryEncode(string content, out QrCode qrCode)
        {
            qrCode = new QrCode();
            try
            {
                using (QRCodeGenerator generator = new QRCodeGenerator())
                using (QRCodeData data = generator.CreateQrCode(content, (QRCodeGenerator.ECCLevel)level))
                {
                    // QRCoder's matrix carries a quiet zone of four modules on each side.
                    const int quiet = 4;
                    int size = data.ModuleMatrix.Count - 2 * quiet;
                    bool[,] matrix = new bool[size, size];
                    for (int y = 0; y < size; y++)
                        for (int x = 0; x < size; x++)
                            matrix[y, x] = data.ModuleMatrix[y + quiet][x + quiet];
                    qrCode.Matrix = matrix;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public enum QuietZoneModules { Zero = 0, Two = 2, Four = 4 }

    public class FixedCodeSize
    {
        internal readonly int Width;
        internal readonly int QuietZone;

        public FixedCodeSize(int qrCodeWidthInPixels, QuietZoneModules quietZone)
        {
            Width = qrCodeWidthInPixels;
            QuietZone = (int)quietZone;
        }
    }

    public class GraphicsRenderer
    {
        private readonly FixedCodeSize size;
        private readonly Brush dark;
        private readonly Brush light;

        public GraphicsRenderer(FixedCodeSize size, Brush darkBrush, Brush lightBrush)
        {
            this.size = size;
            dark = darkBrush;
            light = lightBrush;
        }

        /// <summary>
        /// Draws the matrix, with its quiet zone, centred in a square of the fixed width: each
        /// module takes the same whole number of pixels.
        /// </summary>
        public void WriteToStream(bool[,] matrix, ImageFormat format, Stream stream)
        {
            int modules = matrix.GetLength(0);
            int pixels = System.Math.Max(1, size.Width / (modules + 2 * size.QuietZone));
            int offset = (size.Width - pixels * modules) / 2;
            using (Bitmap bitmap = new Bitmap(size.Width, size.Width))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.FillRectangle(light, 0, 0, size.Width, size.Width);
                for (int y = 0; y < modules; y++)
                    for (int x = 0; x < modules; x++)
                        if (matrix[y, x])
                            graphics.FillRectangle(dark, offset + x * pixels, offset + y * pixels, pixels, pixels);
                bitmap.Save(stream, format);
            }
        }
    }
}
