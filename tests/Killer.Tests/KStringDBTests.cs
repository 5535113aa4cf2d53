using System;
using Xunit;

namespace Killer.Tests
{
    public class KStringDBTests
    {
        [Fact]
        public void StringsResolveFromTheEmbeddedResource()
        {
            Assert.False(string.IsNullOrEmpty(KStringDB.KStringDB.MainTitle));
            // Formats keep the placeholder the code replaces, links stay absolute URLs.
            Assert.Contains("%1", KStringDB.KStringDB.DayNum);
            Assert.True(Uri.IsWellFormedUriString(KStringDB.KStringDB.SupportURL_NoTranslation, UriKind.Absolute));
        }
    }
}
