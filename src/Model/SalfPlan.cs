namespace ZALRIZA.Windows.SellTicket.Model
{
    /// <summary>
    /// 安心保方案
    /// </summary>
    public class SalfPlan
    {
    }
}
