// Stand-in for the receipt printer's SDK (POSDLL), a device: only the members src/Print.cs calls.
// Nothing reaches a real printer; each printed page is written as a PNG into the folder "printed"
// under the current directory.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace POSDLL
{
    public static class Pos
    {
        private static bool isOpen;
        private static int pages;

        public static void POS_Open(string portName, int baudRate, int dataBits, int stopBits, int parity, int portType)
        {
            isOpen = true;
        }

        public static bool POS_IsOpen()
        {
            return isOpen;
        }

        public static Bitmap POS_ResizeBitmap(Bitmap bmp, int width, int height)
        {
            return new Bitmap(bmp, width, height);
        }

        public static void POS_PrintBitmap(Bitmap bmp)
        {
            Directory.CreateDirectory("printed");
            bmp.Save(Path.Combine("printed", DateTime.Now.ToString("yyyyMMddHHmmss") + "-" + ++pages + ".png"), ImageFormat.Png);
        }

        public static void POS_CutPaper(int mode, int distance)
        {
        }

        public static void POS_PL_Clear()
        {
        }

        public static void POS_Close()
        {
            isOpen = false;
        }
    }
}
