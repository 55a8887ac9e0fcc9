/*
 * Checks that a NetworkArea frame with no name attribute takes the localized default plus its ID,
 * and counts as unsaved until a name is set.
 */
using System.Linq;
using System.Xml.Linq;
using DataClass.vxd;
using ResourceServiceLib.Properties;
using Xunit;

namespace ResourceServiceLib.Tests
{
    public class DefaultNameTests
    {
        [Fact]
        public void A_frame_without_a_name_takes_the_resource_default_and_is_not_saved()
        {
            var element = new XElement("NetworkAreaConfig", new XElement("NetworkArea", new XAttribute("ID", 3))).Elements().Single();
            var area = df0097_NetworkArea.Create(null, element);

            // With ID 3, the expected name is the resource text followed by " 3".
            Assert.Equal(Resources.UiName_NetworkArea + " 3", area.Name);
            Assert.False(area.IsSave);
            area.Name = "Lobby";
            Assert.True(area.IsSave);
        }
    }
}
