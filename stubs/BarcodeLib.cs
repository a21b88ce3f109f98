// Stand-in for BarcodeLib, which no registry here serves: only the members src/Print.cs calls.
// The CODE128 encoding itself is handed on to ZXing.Net.
using System;
using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace BarcodeLib
{
    public enum TYPE { CODE128 }

    public enum AlignmentPositions { CENTER }

    public class Barcode : IDisposable
    {
        public bool IncludeLabel { get; set; }
        /// <summary>
        /// Alignment is stored but never read in this stub, unlike BarcodeLib, where it places the
        /// bars within the image.
        /// </summary>
        public AlignmentPositions Alignment { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public RotateFlipType RotateFlipType { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }

        public Image Encode(TYPE type, string content)
        {
            BarcodeWriter writer = new BarcodeWriter
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions { Width = Width, Height = Height, PureBarcode = !IncludeLabel },
                Renderer = new BitmapRenderer { Background = BackColor, Foreground = ForeColor }
            };
            Bitmap image = writer.Write(content);
            image.RotateFlip(RotateFlipType);
            return image;
        }

        public void Dispose()
        {
        }
    }
}
