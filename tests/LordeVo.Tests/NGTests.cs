/*
 * Checks that the NG of LordeVo and of DorsaVo split the same links into the same fields, so both
 * programs agree on the link format.
 */
using Xunit;

namespace LordeVo.Tests
{
    /// <summary>
    /// How both programs' NG read the link "LordeVo:SESSION;TICKET;URL;N/LIMIT".
    /// </summary>
    public class NGTests
    {
        [Fact]
        public void LordeVoReadsTheSessionTicketUrlAndTheFormsFilesAndLimit()
        {
            // A trailing command such as queue after N/LIMIT doesn't shift the other fields.
            NG full = new NG("LordeVo:S1;T1;http://127.0.0.1/app/Default.aspx;3/4;queue");
            Assert.Equal(new object[] { "S1", "T1", "http://127.0.0.1/app/Default.aspx", 3, 4 }, new object[] { full.SessionId, full.Ticket, full.Url, full.FilesInsideForm, full.FilesLimitInsideForm });

            NG noLimit = new NG("LordeVo:S1;T1;U;5");
            // A count without a slash gives a form limit of 0.
            Assert.Equal(new[] { 5, 0 }, new[] { noLimit.FilesInsideForm, noLimit.FilesLimitInsideForm });
            // A link with only two parts leaves SessionId null.
            Assert.Null(new NG("LordeVo:S1;T1").SessionId);
        }

        [Fact]
        public void DorsaVoReadsTheSessionTicketUrlAndTheFormsFilesAndLimit()
        {
            DorsaVo.NG full = new DorsaVo.NG("LordeVo:S1;T1;http://127.0.0.1/app/Default.aspx;3/4;queue");
            Assert.Equal(new object[] { "S1", "T1", "http://127.0.0.1/app/Default.aspx", 3, 4 }, new object[] { full.SessionId, full.Ticket, full.Url, full.FilesInsideForm, full.FilesLimitInsideForm });

            DorsaVo.NG noLimit = new DorsaVo.NG("LordeVo:S1;T1;U;5");
            Assert.Equal(new[] { 5, 0 }, new[] { noLimit.FilesInsideForm, noLimit.FilesLimitInsideForm });
            Assert.Null(new DorsaVo.NG("LordeVo:S1;T1").SessionId);
        }
    }
}
