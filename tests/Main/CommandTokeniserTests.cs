/*
 * Fixes how CommandTokeniser.Parse splits text. A quoted span becomes one token without its
 * quotes, two spaces in a row yield an empty token, and a trailing space adds none.
 */
using QuavoVik.Business.ValveData;
using Xunit;

namespace QuavoVik.Tests.Main
{
    public class CommandTokeniserTests
    {
        [Fact]
        public void QuotesGroupWordsAndEverySpaceEndsAToken()
        {
            Assert.Equal(new[] { "chart", "record", "stop", "a b.txt" }, CommandTokeniser.Parse("chart record stop \"a b.txt\""));
            Assert.Equal(new[] { "chart", string.Empty, "clear" }, CommandTokeniser.Parse("chart  clear"));
            Assert.Equal(new[] { "transmission", "history", "clear" }, CommandTokeniser.Parse("transmission history clear "));
        }
    }
}
