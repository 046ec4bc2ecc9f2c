/*
 * Plays both the game client and the world manager through the filter to check that bodies pass
 * unchanged each way and that closing either end closes the other; it also checks that
 * FiestaCrypto keeps its keystream position across calls.
 */
using System.Linq;

using Filter.Networking.Instances;
using Xunit;

namespace Filter.Tests
{
    public class RelayTests
    {
        [Fact]
        public void RelaysBothWaysAndDropsBothSides()
        {
            // From offset 497 the XOR wraps inside the first packet on both links.
            using var Link = Player.Connect(497);
            byte[] Small = Peer.Body(5, 99, 1, 2, 3);
            // The 2-byte opcode plus 300 bytes makes 302, over 255, so Send frames it with a zero
            // and a two-byte length, while Small's 5 bytes take a single length byte.
            byte[] Large = Peer.Body(6, 99, Enumerable.Range(0, 300).Select(i => (byte)i).ToArray());

            Link.Client.Send(Small);
            Link.Client.Send(Large);
            Link.Client.Send(Small);
            Assert.Equal(Small, Link.World.Read());
            Assert.Equal(Large, Link.World.Read());
            Assert.Equal(Small, Link.World.Read());

            Link.World.Send(Large);
            Link.World.Send(Small);
            Assert.Equal(Large, Link.Client.Read());
            Assert.Equal(Small, Link.Client.Read());

            // The filter must close the client's link when the world manager's end goes, so Read
            // meets end of stream and returns null.
            Link.World.Dispose();
            Assert.Null(Link.Client.Read());

            using var Other = Player.Connect();
            Other.Client.Dispose();
            Assert.Null(Other.World.Read());
        }

        [Fact]
        public void XorCarriesOnAcrossPacketsAndWrapsAfter498()
        {
            var Crypto = new FiestaCrypto(497);
            byte[] First = new byte[2], Second = new byte[2];
            // Zero input bytes make the output the keystream itself, and the second call starts
            // where the first stopped.
            Crypto.Crypt(First, 0, 2);
            Crypto.Crypt(Second, 0, 2);
            Assert.Equal(new byte[] { 0x8D, 0xEB }, First);
            Assert.Equal(new byte[] { 0x07, 0x59 }, Second);

            // A fresh offset of 0 turning Second back into zeros shows the second call used
            // positions 0 and 1, so the position wraps after 498.
            Crypto = new FiestaCrypto(0);
            Crypto.Crypt(Second, 0, 2);
            Assert.Equal(new byte[2], Second);
        }
    }
}
