using System.Collections.Generic;
using IXVEVO.Common.Utilities;
using Xunit;

namespace LANRAVAN.Tests
{
    public class CommonUtilitiesTests
    {
        [Fact]
        public void JsonRoundTripAndCloneGiveAnEqualButSeparateCopy()
        {
            var source = new Dictionary<string, string> { { "AudioControlPanelStatus", "True" } };
            var copy = source.Clone<Dictionary<string, string>>();
            Assert.NotSame(source, copy);
            Assert.Equal("True", copy["AudioControlPanelStatus"]);
            Assert.Null(Json.Deserialize<Dictionary<string, string>>("{not json"));
        }

        [Fact]
        public void JsonArrayToXmlGetsARootElement()
        {
            Assert.True(Json.ValidateJsonArray("[1,2]"));
            Assert.Equal("<Items><element>1</element><element>2</element></Items>", Json.ToXml("[1,2]", "Items"));
        }
    }
}
