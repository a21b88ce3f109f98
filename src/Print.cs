/*
 * Draws tickets and slips as bitmaps with System.Drawing and prints them on a receipt printer
 * through the POSDLL wrapper. Each Create method paints text, lines and codes at fixed positions
 * and saves the result as a JPEG in a fixed folder on drive D. It then hands that file to
 * PrintImage, which scales it to 576 px wide and prints it only if the port is open. OpenPrint
 * must therefore be called before any Create method, and cutting the paper and closing the port
 * are left to the caller through CutPager and ClosePrint. The QR and Code 128 helpers supply the
 * codes drawn onto the images.
 */
using System;
using System.Text;
using BarcodeLib;
using ZALRIZA.Windows.SellTicket.Model;

namespace ZALRIZA.Windows.SellTicket.Common
{
    public class Print
    {
        public void OpenPrint(string portname)
        {
            // The return value of POS_Open is discarded; whether the port is open is only checked
            // later in PrintImage.
            POSDLL.Pos.POS_Open(portname, 0, 0, 0, 0, 3);
        }

        public bool PrintImage(string filepath)
        {
            try
            {
                // Scales to the fixed 576 px print width, keeping the aspect ratio with integer
                // division: a 400×1280 ticket gives 1280*576/400 = 1843.2, so the result is
                // 576×1843.
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(filepath);
                int width = 576;
                int height= bmp.Height * width / bmp.Width;
                System.Drawing.Bitmap bmpNew = POSDLL.Pos.POS_ResizeBitmap(bmp, width, height);
                if (POSDLL.Pos.POS_IsOpen()&& bmpNew!=null)
                {
                    POSDLL.Pos.POS_PrintBitmap(bmpNew);
                }
                // Returns true even when the port is not open, because printing is simply skipped.
                // It returns false only on an exception, such as an unreadable file or a null
                // resized bitmap failing at Dispose.
                bmp.Dispose();
                bmpNew.Dispose();
                return true;
            }
            catch (Exception )
            {
                return false;
            }
        }
        public void CutPager()
        {
            POSDLL.Pos.POS_CutPaper(1, 0);
        }
        public void ClosePrint()
        {
            POSDLL.Pos.POS_PL_Clear();
            POSDLL.Pos.POS_Close();
        }
        /// <summary>
        /// Draws the passenger ticket on a 400×1280 white canvas from top to bottom: the title and
        /// a QR code of ticketno, the passenger and sale lines, and the start, route and end line.
        /// Below those come a grid of trip details, a barcode, optional insurance lines, an invoice
        /// notice with the mini-program image, and then a tear-off stub. All positions are fixed
        /// pixels, so long values can overlap neighbouring text.
        /// </summary>
        public void CreateImage(string ticketno, string token,string username,string Idcard, string startName,string EndName,string routeno,string date,string time,string piaotype,string price,string safeno,string safeprice,string routename,string seatno,string ticketlongno,string buydate,string paytype,string UserId,string bcname,string checkno,string starcarno)
        {
            // 创建图形图像

            System.Drawing.Bitmap img = new System.Drawing.Bitmap(400, 1280);
            System.Drawing.Font font = new System.Drawing.Font("黑体", 18f, System.Drawing.FontStyle.Bold);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(img);
            g.Clear(System.Drawing.Color.White);
            System.Drawing.SolidBrush sbrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            g.DrawString("电子客票乘车凭证", font, sbrush, 21, 20);
            
            font = new System.Drawing.Font("黑体", 12f, System.Drawing.FontStyle.Regular);
            System.Drawing.Font font2 = new System.Drawing.Font("黑体", 16f, System.Drawing.FontStyle.Regular);
            System.Drawing.Font font3 = new System.Drawing.Font("黑体", 15f, System.Drawing.FontStyle.Regular);
            g.DrawString("电子客票号:"+ticketno, font3, sbrush, 21, 70);
            g.DrawString(username +"  "+Idcard, font, sbrush, 21, 106);
            g.DrawString("购票时间：" + buydate, font, sbrush, 21, 136);
            g.DrawString("工号ID ：" + UserId, font, sbrush, 21, 160);
            // The QR code of ticketno is drawn unscaled at x 250, beside the header text.
            g.DrawImage(QRCode(ticketno), 250, 20);

            System.Drawing.Font font1 = new System.Drawing.Font("Arial", 12f, System.Drawing.FontStyle.Underline);
            System.Drawing.Font font4 = new System.Drawing.Font("Arial", 12f);
            System.Drawing.Font font6 = new System.Drawing.Font("Arial", 14f, System.Drawing.FontStyle.Bold);
            g.DrawString(startName, font6, sbrush, 21, 210);
            g.DrawString(EndName, font6, sbrush, 300, 210);
            System.Drawing.Size size = System.Windows.Forms.TextRenderer.MeasureText(startName, font6);
            // Centres routename between the two station names: r is half of what remains of 220 px
            // after startName, plus startName's width. With startName measuring 80 px, r =
            // (220-80)/2 + 80 = 150.
            int r = (220 - size.Width) / 2 + size.Width;
            g.DrawString(routename, font1, sbrush, r, 210);
            System.Drawing.Pen mypen = new System.Drawing.Pen(System.Drawing.Color.Black);
            for (int i = 0; i < 6; i++)
            {
                //横线
                g.DrawLine(mypen, 20, 250 + 40 * i, 380, 250 + 40 * i);
            }
            for (int i = 0; i < 5; i++)
            {
                //竖线
                g.DrawLine(mypen, 20 + 90 * i, 250, 20 + 90 * i, 450);
            }
            System.Drawing.Font font10 = new System.Drawing.Font("黑体", 11f);
            g.DrawString("乘车日期", font10, sbrush, 33, 265);
            g.DrawString("发车截至时间", font10, sbrush, 108, 265);
            g.DrawString("班次类型", font10, sbrush, 213, 265);
            g.DrawString("支付方式", font10, sbrush, 310, 265);
            // Pay type codes are 1 cash, 2 online and 3 online ticketing; any other value, null
            // included, keeps the cash default.
            string paytypename = "现金";
            if (paytype == "1")
            {
                paytypename = "现金";
            }
            else if (paytype == "2")
            {
                paytypename = "线上";
            }
            else if (paytype == "3")
            {
                paytypename = "网络售票";
            }
            System.Drawing.Font font11 = new System.Drawing.Font("黑体", 11f);
            g.DrawString(date, font11, sbrush, 25, 305);
            g.DrawString("  "+time, font11, sbrush, 123, 305);
            g.DrawString(bcname, font11, sbrush, 223, 305);
            g.DrawString(" "+ paytypename+" ", font11, sbrush, 313, 305);
            
            g.DrawString("车牌号", font10, sbrush, 40, 345);
            g.DrawString("座位号", font10, sbrush, 130, 345);
            g.DrawString("车票类型", font10, sbrush, 220, 345);
            g.DrawString("票价", font10, sbrush, 320, 345);
            // The plate-number cell always prints a dash; no plate value is drawn.
            g.DrawString("   -    ", font11, sbrush, 35, 385);
            // When time is the text 流水, the seat cell gets a dash instead of seatno.
            if (time != "流水")
            {
                g.DrawString("  " + seatno+"  ", font11, sbrush, 125, 385);
            }
            else
            {
                g.DrawString("   -  ", font11, sbrush,140, 385); 
            }
            g.DrawString(piaotype+"  ", font11, sbrush, 230, 385);
            g.DrawString(" "+price, font11, sbrush, 310, 385);

            g.DrawString("发车位", font10, sbrush, 40, 425);
            g.DrawString("  " + starcarno, font11, sbrush, 125, 425);
            g.DrawString("检票口", font10, sbrush, 220, 425);
            g.DrawString("  " + checkno, font11, sbrush, 310, 425);

            // The 400 px wide barcode spans the canvas from x 0. The text under it is
            // ticketlongno, while the barcode itself encodes ticketno.
            g.DrawImage(CreateBarCode(ticketno), 0, 470);
            g.DrawString(ticketlongno, font11, sbrush, 110, 523);

            // safeno is compared with the empty string only, so a null safeno still draws the
            // insurance lines with a blank number.
            if (safeno != "")
            {
                g.DrawString("保险号：" + safeno, font11, sbrush, 20, 570);
                g.DrawString("保费：" + safeprice + "元", font11, sbrush, 300, 570);
                g.DrawString("保险公司：中国太平洋保险公司", font11, sbrush, 20, 590);
            }
            g.DrawString("说明：此凭证仅供乘客检票乘车使用，不作为报销凭证", font11, sbrush, 20, 630);
            g.DrawString("如需发票，请扫描下方小程序码，自助申请", font11, sbrush, 20, 650);
            // The mini-program code resource is drawn at its own size at (100, 670), above the
            // stub's dashed line at y 871.
            System.Drawing.Bitmap bmp = Properties.Resources.xiaochengxuma;
            g.DrawImage(bmp, 100, 670);

            // Below the dashed line is the stub: a 60 px high barcode of ticketno, followed by the
            // route, trip, price, staff and drop-off lines.
            g.DrawString("- - - - - - - - - - - - - - - - - - - - - - - - - - - - -", font11, sbrush, 20, 871);
            g.DrawString("凭证副券请妥善保管", font4, sbrush, 100, 920);
            g.DrawImage(CreateBarCodeH(ticketno), 0, 950);
            g.DrawString(ticketno, font2, sbrush, 150, 1023);
            g.DrawString("线路："+ routename, font2, sbrush, 40, 1065);
            g.DrawString("班次：" + date+"  " + time, font2, sbrush, 40, 1095);
            g.DrawString("票价：" + price+"元      工号ID:"+ UserId, font2, sbrush, 40, 1120);
            g.DrawString("下车点：" + EndName, font2, sbrush, 40, 1155);

            // The file is named after ticketno, so reprinting a ticket overwrites its earlier
            // image. Save is not wrapped in a try, so a path error propagates to the caller before
            // anything prints.
            if (!System.IO.Directory.Exists(@"D:\TicketNo\"))
            {
                System.IO.Directory.CreateDirectory(@"D:\TicketNo\");
            }
            img.Save(@"D:\TicketNo\" + ticketno + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
            g.Dispose();
            img.Dispose();
            PrintImage(@"D:\TicketNo\" + ticketno + ".jpg");
        }

        /// <summary>
        /// Produces a byte-mode QR code with medium error correction; it differs from QRCodexiao
        /// only in module scale, 7 px here against 5 px there.
        /// </summary>
        public System.Drawing.Bitmap QRCode(string enCodeString)
        {
            ThoughtWorks.QRCode.Codec.QRCodeEncoder qrEncoder = new ThoughtWorks.QRCode.Codec.QRCodeEncoder();
            qrEncoder.QRCodeEncodeMode = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.BYTE;
            qrEncoder.QRCodeScale = 7;
            qrEncoder.QRCodeVersion = 0;
            qrEncoder.QRCodeErrorCorrect = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ERROR_CORRECTION.M;
            qrEncoder.QRCodeBackgroundColor = System.Drawing.Color.White;
            qrEncoder.QRCodeForegroundColor = System.Drawing.Color.Black;
            return qrEncoder.Encode(enCodeString, Encoding.UTF8);
        }
        public System.Drawing.Bitmap QRCodexiao(string enCodeString)
        {
            ThoughtWorks.QRCode.Codec.QRCodeEncoder qrEncoder = new ThoughtWorks.QRCode.Codec.QRCodeEncoder();
            qrEncoder.QRCodeEncodeMode = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.BYTE;
            qrEncoder.QRCodeScale = 5;
            qrEncoder.QRCodeVersion = 0;
            qrEncoder.QRCodeErrorCorrect = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ERROR_CORRECTION.M;
            qrEncoder.QRCodeBackgroundColor = System.Drawing.Color.White;
            qrEncoder.QRCodeForegroundColor = System.Drawing.Color.Black;
            return qrEncoder.Encode(enCodeString, Encoding.UTF8);
        }

        /// <summary>
        /// 生成条形码并返回条形码
        /// </summary>
        /// <param name="content">条形码内容</param>
        /// <returns></returns>
        public System.Drawing.Image CreateBarCode(string content)
        {
            // Produces an unlabelled Code 128 barcode at 400×50 px; CreateBarCodeH is the same at
            // 60 px high for the stub.
            using (Barcode barcode = new Barcode())
            {
                barcode.IncludeLabel = false;
                barcode.Alignment = AlignmentPositions.CENTER;

                barcode.Width = 400;
                barcode.Height = 50;
                barcode.RotateFlipType = System.Drawing.RotateFlipType.RotateNoneFlipNone;
                barcode.BackColor = System.Drawing.Color.White;
                barcode.ForeColor = System.Drawing.Color.Black;
                return barcode.Encode(TYPE.CODE128, content);
            }
        }
        public System.Drawing.Image CreateBarCodeH(string content)
        {
            using (Barcode barcode = new Barcode())
            {
                barcode.IncludeLabel = false;
                barcode.Alignment = AlignmentPositions.CENTER;

                barcode.Width = 400;
                barcode.Height = 60;
                barcode.RotateFlipType = System.Drawing.RotateFlipType.RotateNoneFlipNone;
                barcode.BackColor = System.Drawing.Color.White;
                barcode.ForeColor = System.Drawing.Color.Black;
                return barcode.Encode(TYPE.CODE128, content);
            }
        }
        /// <summary>
        /// 替换指定的字符
        /// </summary>
        /// <param name="value">原字符串</param>
        /// <param name="startLen">开头保留的字符长度</param>
        /// <param name="endLen">结尾保留的字符长度</param>
        /// <param name="specialChar">替换特殊字符</param>
        /// <returns></returns>
        public string ReplaceWithSpecialChar(string value, int startLen = 4, int endLen = 4, char specialChar = '*')
        {
            try
            {
                // Keeps startLen leading and endLen trailing characters and replaces each
                // character in between with one specialChar. With 1234567890AB and the defaults,
                // len = 12-4-4 = 4 and the result is 1234****90AB. If value is shorter than
                // startLen+endLen, len is negative and Substring throws; exceptions are rethrown
                // to the caller.
                int len = value.Length - startLen - endLen;
                string pwd = value.Substring(startLen, len);
                string specialStr = string.Empty;
                len = pwd.Length;
                for (int i = 0; i < len; i++)
                {
                    specialStr += specialChar.ToString();
                }
                value = value.Remove(startLen, len).Insert(startLen, specialStr);
            }
            catch (Exception)
            {
                throw;
            }
            return value;
        }

        /// <summary>
        /// Fills the embedded template image at fixed positions and adds a 5-scale QR code of bcid.
        /// It then rotates the whole image 270 degrees before saving, so the template's height
        /// becomes the printed width that PrintImage scales to 576 px.
        /// </summary>
        public void CreateImageBaoBan(string route, string carno, string driver, string bcid)
        {
            System.Drawing.Font font = new System.Drawing.Font("黑体", 12f);
            System.Drawing.Bitmap img = Properties.Resources.demo;
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(img);
            System.Drawing.SolidBrush sbrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            g.DrawString(route, font, sbrush, 1, 65);
            g.DrawString(DateTime.Now.ToString("yyyy年MM月dd日"), font, sbrush, 900, 65);
            g.DrawString(carno, font, sbrush, 122, 343);
            g.DrawString(driver, font, sbrush, 910, 343);
            g.DrawImage(QRCodexiao(bcid), 1150, 85);
            g.DrawString("班次ID:"+bcid, font, sbrush, 1150, 343);
            img.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
            // The file is named by the current time to the second, so two slips made within one
            // second share a file name and the later one overwrites the earlier.
            string filename = DateTime.Now.ToString("yyyyMMddHHmmss");
            if (!System.IO.Directory.Exists(@"D:\TicketNo\"))
            {
                System.IO.Directory.CreateDirectory(@"D:\TicketNo\");
            }
            img.Save(@"D:\TicketNo\" + filename + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
            g.Dispose();
            img.Dispose();
            PrintImage(@"D:\TicketNo\" + filename + ".jpg");
        }

        public void CreateImageJiaoKuan(string riqi, string name, string money, string date, string no)
        {
            System.Drawing.Bitmap img = new System.Drawing.Bitmap(400, 300);
            System.Drawing.Font font = new System.Drawing.Font("黑体", 18f, System.Drawing.FontStyle.Bold);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(img);
            g.Clear(System.Drawing.Color.White);
            System.Drawing.SolidBrush sbrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            g.DrawString("交款凭条", font, sbrush, 180, 20);
            System.Drawing.Font font2 = new System.Drawing.Font("黑体", 16f);
            g.DrawString("售票日期：" + riqi, font2, sbrush, 21, 70);
            g.DrawString("乘务员：" + name, font2, sbrush, 21, 90);
            g.DrawString("交款金额：" + money+" 元", font2, sbrush, 21, 110);
            g.DrawString("交款时间："+date, font2, sbrush, 21, 130);
            g.DrawString("流水号："+no, font2, sbrush, 21, 150);
            string filename = DateTime.Now.ToString("yyyyMMddHHmmss");
            if (!System.IO.Directory.Exists(@"D:\TicketNo\"))
            {
                System.IO.Directory.CreateDirectory(@"D:\TicketNo\");
            }
            img.Save(@"D:\TicketNo\" + filename + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
            g.Dispose();
            img.Dispose();
            PrintImage(@"D:\TicketNo\" + filename + ".jpg");
        }

        public void CreateImageTuiPiao(PrintRefuse m,string uid)
        {
            // Builds a refund slip from the PrintRefuse fields plus uid. Values are joined by
            // string concatenation, so a null field prints only its label.
            System.Drawing.Bitmap img = new System.Drawing.Bitmap(400, 570);
            System.Drawing.Font font = new System.Drawing.Font("黑体", 18f, System.Drawing.FontStyle.Bold);
            System.Drawing.Font font2 = new System.Drawing.Font("黑体", 14f);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(img);
            g.Clear(System.Drawing.Color.White);
            System.Drawing.SolidBrush sbrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            g.DrawString("电子客票退票凭证", font, sbrush, 21, 20);
            System.Drawing.Font font3= new System.Drawing.Font("黑体", 16f);
            g.DrawString("乘车日期：" + m.SetOutDate, font3, sbrush, 21, 70);
            g.DrawString("发车时间：" + m.SetOutTime, font3, sbrush, 21, 90);
            g.DrawString("车票号：" + m.TicketNo, font3, sbrush, 21, 110);
            g.DrawString("线路：" + m.RouteName, font3, sbrush, 21, 130);
            g.DrawString("到达站：" + m.EndSiteName, font3, sbrush, 21, 150);
            g.DrawString("票价：" + m.TicketMoney + "元", font3, sbrush, 21, 170);
            g.DrawString("手续费：" + m.TicketrefundMoney + "元", font3, sbrush, 21, 190);
            g.DrawString("身份证：" + m.UserIDCard, font2, sbrush, 21, 230);
            g.DrawString("退票时间：" + m.RefundTime, font2, sbrush, 21, 250);
            g.DrawString("工号ID：" + uid, font2, sbrush, 21, 270);
            g.DrawString("乘客签字：", font3, sbrush, 21, 310);
            System.Drawing.Bitmap bmp = Properties.Resources.xiaochengxuma;
            g.DrawImage(bmp, 100, 330);
            string filename = DateTime.Now.ToString("yyyyMMddHHmmss");
            if (!System.IO.Directory.Exists(@"D:\TicketNo\"))
            {
                System.IO.Directory.CreateDirectory(@"D:\TicketNo\");
            }
            img.Save(@"D:\TicketNo\" + filename + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
            g.Dispose();
            img.Dispose();
            PrintImage(@"D:\TicketNo\" + filename + ".jpg");
        }
    }
}
