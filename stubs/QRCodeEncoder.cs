// Stand-in for ThoughtWorks.QRCode, which no registry here serves: only the members src/Print.cs calls.
// The QR encoding itself is handed on to ZXing.Net; each module is drawn QRCodeScale pixels wide.
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using ZXing;
using ZXing.QrCode.Internal;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { BYTE }

        public enum ERROR_CORRECTION { M }

        public ENCODE_MODE QRCodeEncodeMode { get; set; }
        public int QRCodeScale { get; set; }
        /// <summary>0: the smallest version that holds the text</summary>
        public int QRCodeVersion { get; set; }
        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; }
        public Color QRCodeBackgroundColor { get; set; }
        public Color QRCodeForegroundColor { get; set; }

        public Bitmap Encode(string content, Encoding encoding)
        {
            var hints = new Dictionary<EncodeHintType, object> { { EncodeHintType.CHARACTER_SET, encoding.WebName } };
            ByteMatrix matrix = ZXing.QrCode.Internal.Encoder.encode(content, ErrorCorrectionLevel.M, hints).Matrix;
            Bitmap bmp = new Bitmap(matrix.Width * QRCodeScale, matrix.Height * QRCodeScale);
            using (Graphics g = Graphics.FromImage(bmp))
            using (SolidBrush brush = new SolidBrush(QRCodeForegroundColor))
            {
                g.Clear(QRCodeBackgroundColor);
                for (int y = 0; y < matrix.Height; y++)
                    for (int x = 0; x < matrix.Width; x++)
                        if (matrix[x, y] == 1)
                            g.FillRectangle(brush, x * QRCodeScale, y * QRCodeScale, QRCodeScale, QRCodeScale);
            }
            return bmp;
        }
    }
}
