/*
 * Calls StaticProperty.HttpPost against a live server process. It checks that the call returns the
 * reply body and that the server logs the token and errorlog as one tab-separated line. With
 * nothing listening on the port, the call gives an empty string.
 */
using Xunit;
using ZALRIZA.Windows.SellTicket.Common;

namespace ZALRIZA.Windows.SellTicket.Tests
{
    public class ApiTests
    {
        [Fact]
        public void HttpPostReturnsTheRepliedBodyAndNothingWhenNoServerListens()
        {
            using (StandInServer server = new StandInServer())
            {
                Assert.Equal("ok", StaticProperty.HttpPost(server.Url + "api?func=setapperror", "token=abc&errorlog=打印机未连接"));
                Assert.Equal("abc\t打印机未连接\n", server.Log);
            }
            Assert.Equal("", StaticProperty.HttpPost("http://127.0.0.1:" + StandInServer.FreePort() + "/api", "token=abc"));
        }
    }
}
