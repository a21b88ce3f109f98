/*
 * Holds the refund voucher's fields for CreateImageTuiPiao, all as ready-made strings, money and
 * dates included; the example and the tests pass UserIDCard already masked.
 */
namespace ZALRIZA.Windows.SellTicket.Model
{
    /// <summary>
    /// 退票凭证打印信息
    /// </summary>
    public class PrintRefuse
    {
        public string SetOutDate { get; set; }
        public string SetOutTime { get; set; }
        public string TicketNo { get; set; }
        public string RouteName { get; set; }
        public string EndSiteName { get; set; }
        public string TicketMoney { get; set; }
        public string TicketrefundMoney { get; set; }
        public string UserIDCard { get; set; }
        public string RefundTime { get; set; }
    }
}
