/*
 * Checks with direct calls which owner getOwnerField picks from a sender value, a path-like second
 * argument and a link-like third argument. It also checks how getValueForEmailField formats a
 * sender list.
 */
using Pelvevel.Utils;
using Xunit;

namespace SolrIRPlugin.Tests.PelvevelHelpers
{
    /// <summary>
    /// The mailbox owner taken from the sender, the links or the path.
    /// </summary>
    public class OwnerFieldPopulationTests
    {
        [Fact]
        public void OwnerComesFromTheSenderOrTheFirstMailboxSourceThatMatches()
        {
            // Only the first "||"-separated sender is used: from the CN form just the name is
            // kept, lowercased.
            Assert.Equal("john smith", OwnerFieldPopulation.getOwnerField("CN=John Smith/OU=Sales/O=Acme||CN=Jane Roe/O=Acme", null, null, false));
            Assert.Equal("alice@corp.com", OwnerFieldPopulation.getOwnerField("Alice@Corp.com||bob@corp.com", null, null, false));
            // With the last flag true and both the second and third arguments matching, the second
            // argument supplies the owner.
            Assert.Equal("alice", OwnerFieldPopulation.getOwnerField("x", @"\MB\Alice|Inbox", "`cmail~Ss~Sd~SCarol", true));
            Assert.Equal("carol", OwnerFieldPopulation.getOwnerField(null, "`cmail~Sserver~SCarol~Sinbox", null, true));
            Assert.Equal("dave", OwnerFieldPopulation.getOwnerField(null, "other", "~vmail~Sserver~SDave", true));
            Assert.Equal("eve", OwnerFieldPopulation.getOwnerField(null, @"\MailBox\EveCVX12Inbox", null, true));
            // When neither argument matches, the result is empty even though a sender is given.
            Assert.Equal("", OwnerFieldPopulation.getOwnerField("Frank", "other", "/home/frank/mail", true));
            // Entries separated by ";.;" are joined with ";", a CN entry is reduced to its name,
            // and case is kept.
            Assert.Equal("Ann Lee;Bob@Corp.com", OwnerFieldPopulation.getValueForEmailField(null, "CN=Ann Lee/O=Acme;.;Bob@Corp.com"));
        }
    }
}
