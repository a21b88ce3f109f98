/*
 * Runs each Print job with the POSDLL Pos class here, which saves every printed page as a PNG in
 * the folder printed. Each test checks the one new page: it is 576 pixels wide, and its height is
 * the job's image height scaled by 576/400. QR codes and barcodes are read back with ZXing. The
 * ticket voucher is also checked in its copy saved under D:\TicketNo.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;
using ZALRIZA.Windows.SellTicket.Common;
using ZALRIZA.Windows.SellTicket.Model;
using ZXing;

namespace ZALRIZA.Windows.SellTicket.Tests
{
    public class PrintTests
    {
        private readonly Print print = new Print();

        private static string[] Pages()
        {
            // Before anything is printed the folder doesn't exist, so this gives an empty list
            // instead of letting GetFiles throw.
            return Directory.Exists("printed") ? Directory.GetFiles("printed") : new string[0];
        }

        // runs a job with the printer open and returns the one page that it printed
        private Bitmap PrintedPage(Action job)
        {
            // Files listed before the job are subtracted afterwards, so pages from earlier tests
            // don't count and exactly one new page must appear.
            string[] before = Pages();
            print.OpenPrint("COM1");
            job();
            print.CutPager();
            print.ClosePrint();
            string page = Assert.Single(Pages().Except(before));
            Bitmap bmp = new Bitmap(page);
            Assert.Equal(576, bmp.Width);
            return bmp;
        }

        private static string Decode(Bitmap code)
        {
            // a white border, as the code has on paper
            Bitmap paper = new Bitmap(code.Width + 40, code.Height + 40);
            using (Graphics g = Graphics.FromImage(paper))
            {
                g.Clear(Color.White);
                g.DrawImage(code, 20, 20, code.Width, code.Height);
            }
            // TryHarder makes ZXing search the image more thoroughly; an unreadable code gives
            // null through ?., so the Assert.Equal that follows fails instead of throwing.
            BarcodeReader reader = new BarcodeReader();
            reader.Options.TryHarder = true;
            return reader.Decode(paper)?.Text;
        }

        private static int DarkPixels(Bitmap bmp, int top, int bottom)
        {
            // Counts pixels with brightness below 0.5 in rows top to bottom - 1 across the full
            // width.
            int dark = 0;
            for (int y = top; y < bottom; y++)
                for (int x = 0; x < bmp.Width; x++)
                    if (bmp.GetPixel(x, y).GetBrightness() < 0.5f) dark++;
            return dark;
        }

        [Theory]
        [InlineData("BX20261213001", true)]
        [InlineData("", false)]
        public void TicketVoucherPrintsInsuranceOnlyWithAnInsuranceNumber(string safeno, bool insured)
        {
            // A fresh ticket number on each run, so that the file read from D:\TicketNo is this
            // run's and not one left from before.
            string ticketno = "T" + DateTime.Now.Ticks % 1000000000;
            Bitmap page = PrintedPage(() => print.CreateImage(ticketno, "token", "张三", "1101**********1234", "乌鲁木齐", "昌吉", "R01",
                "2026-12-13", "10:30", "全票", "25", safeno, "2", "乌昌线", "12", "9876543210123", "2026-12-13 09:00",
                "2", "1001", "普通", "3", "5"));
            // 1280 * 576 / 400 is 1843 in integer division: the 400×1280 voucher scaled to the 576
            // width.
            Assert.Equal(1280 * 576 / 400, page.Height);
            using (Bitmap saved = new Bitmap(@"D:\TicketNo\" + ticketno + ".jpg"))
            {
                Assert.Equal(new Size(400, 1280), saved.Size);
                // Rows 565 to 619 of the saved image must hold dark pixels exactly when a safeno
                // is given, and stay blank for the empty one.
                Assert.Equal(insured, DarkPixels(saved, 565, 620) > 0);
            }
        }

        [Fact]
        public void DispatchSlipFillsTheTemplateTurnedWithTheQrCodeOfTheRun()
        {
            Bitmap page = PrintedPage(() => print.CreateImageBaoBan("乌昌线", "新A12345", "李四", "BC20261213"));
            Assert.Equal(1400 * 576 / 400, page.Height);
            // Decoding the whole page must find the QR code, which carries the last argument,
            // "BC20261213".
            Assert.Equal("BC20261213", Decode(page));
        }

        [Fact]
        public void PaymentSlipIsPrinted()
        {
            Bitmap page = PrintedPage(() => print.CreateImageJiaoKuan("2026-12-13", "张三", "350", "2026-12-13 18:00", "JK0001"));
            Assert.Equal(300 * 576 / 400, page.Height);
        }

        [Fact]
        public void RefundVoucherIsPrinted()
        {
            PrintRefuse refund = new PrintRefuse { SetOutDate = "2026-12-13", SetOutTime = "10:30", TicketNo = "T0001", RouteName = "乌昌线",
                EndSiteName = "昌吉", TicketMoney = "25", TicketrefundMoney = "2.5", UserIDCard = "1101**********1234", RefundTime = "2026-12-13 09:10" };
            Bitmap page = PrintedPage(() => print.CreateImageTuiPiao(refund, "1001"));
            // 570 * 576 / 400 is 820.8, which integer division makes 820.
            Assert.Equal(570 * 576 / 400, page.Height);
        }

        [Fact]
        public void PagesReachThePrinterOnlyWhileItIsOpen()
        {
            string file = Path.GetFullPath("blank.png");
            new Bitmap(40, 30).Save(file);
            string[] before = Pages();
            // With the printer closed, PrintImage still returns true but no page appears.
            Assert.True(print.PrintImage(file));
            Assert.Empty(Pages().Except(before));
            // Opened, the same 40×30 image prints at 576 × 432, since 30 * 576 / 40 = 432.
            Assert.Equal(30 * 576 / 40, PrintedPage(() => Assert.True(print.PrintImage(file))).Height);
            Assert.False(print.PrintImage("no-such-file.jpg"));
        }

        [Fact]
        public void CodesDecodeBackToTheirText()
        {
            Bitmap qr = print.QRCode("T2026121300001");
            Bitmap small = print.QRCodexiao("BC20261213");
            // Widths divisible by 7 and 5 show the pixel size each module is drawn at by QRCode
            // and QRCodexiao.
            Assert.Equal(0, qr.Width % 7);
            Assert.Equal(0, small.Width % 5);
            Assert.Equal("T2026121300001", Decode(qr));
            Assert.Equal("BC20261213", Decode(small));
            Bitmap bar = (Bitmap)print.CreateBarCode("T2026121300001");
            Bitmap barH = (Bitmap)print.CreateBarCodeH("T2026121300001");
            // Both barcodes are 400 wide; the H variant is 60 high, against 50.
            Assert.Equal(new Size(400, 50), bar.Size);
            Assert.Equal(new Size(400, 60), barH.Size);
            Assert.Equal("T2026121300001", Decode(bar));
            Assert.Equal("T2026121300001", Decode(barH));
        }

        [Fact]
        public void MasksTheMiddleOfAnIdNumberAndThrowsOnAValueTooShort()
        {
            // By default four characters stay at each end, so 18 characters become 4 + 10 stars +
            // 4.
            Assert.Equal("1101**********1234", print.ReplaceWithSpecialChar("110101199001011234"));
            // With 2 and 0 the first two characters stay and the other 16 become stars; a
            // 7-character value is too short for the default and throws.
            Assert.Equal("11****************", print.ReplaceWithSpecialChar("110101199001011234", 2, 0));
            Assert.ThrowsAny<ArgumentOutOfRangeException>(() => print.ReplaceWithSpecialChar("1234567"));
        }
    }
}
