/*
 * Checks how the filter treats chat. Each test logs players in through Player.Login, which gives a
 * client-side peer and a world-manager-side peer, then compares what the filter hands on to the
 * world manager with what it answers in chat. Plain messages must reach the world manager byte for
 * byte. Filter commands, muted speakers and whispers to players with anti whisper on are answered
 * by the filter instead.
 */
using System.Linq;

using Xunit;

namespace Filter.Tests
{
    public class ChatTests
    {
        [Fact]
        public void LoginSetsTheCharacterAndWelcomesOnce()
        {
            using var Alice = Player.Login("alice", "Alice");
            // Logging in binds the chosen character to the account's client in
            // Program.ManagerLoggedIn; Single also proves Alice is listed only once.
            var Client = Program.ManagerLoggedIn.Single(Client => Client.Character?.sID == "Alice");
            Assert.Equal("alice", Client.Account.sUsername);

            // Header 22 type 0x1D is sent again from the world side after login. "[22,29]" is the
            // same header and type in decimal (0x1D is 29), and the empty result shows that no
            // second welcome reaches Alice.
            Alice.World.Send(Peer.Body(22, 0x1D));
            Assert.Empty(Alice.Texts(null, "[22,29]"));

            Alice.Client.Dispose();
            // The removal happens on the filter's side after the socket closes, so it is polled
            // with WaitFor rather than checked at once.
            Assert.True(TestFilter.WaitFor(() => !Program.ManagerLoggedIn.Contains(Client)));
        }

        [Fact]
        public void PlainTextIsHandedOnAndCommandsAreNot()
        {
            using var Alice = Player.Login("alice", "Alice");
            // A whisper body is the target name, written by Peer.Text at width 16, followed by the
            // message text.
            byte[] Whisper = Peer.Body(8, 0x0C, Peer.Text("Bob", 16).Concat(Peer.Text("hello")).ToArray());
            Alice.Client.Send(Whisper);
            Assert.Equal(Whisper, Alice.World.Read());
            // Header 8 type 0x14, header 29 type 0x73 and header 38 type 0x68 with plain text must
            // each arrive at the world manager unchanged.
            foreach (byte[] Message in new[] { Peer.Body(8, 0x14, Peer.Text("party")), Peer.Body(29, 0x73, Peer.Text("guild")), Peer.Body(38, 0x68, Peer.Text("academy")) })
            {
                Alice.Client.Send(Message);
                Assert.Equal(Message, Alice.World.Read());
            }

            // A command inside a whisper's message is still run. Say is given null because the
            // packet is already sent, and the count of 1 is Alice alone being logged in.
            Alice.Client.Send(Peer.Body(8, 0x0C, Peer.Text("Bob", 16).Concat(Peer.Text("&Online")).ToArray()));
            Assert.Equal(new[] { "There are a total of 1 currently playing." }, Alice.Say(null));

            // An unknown command goes on to the world manager; the next thing it reads is that.
            Assert.Empty(Alice.Say("&Dance"));
            Assert.Equal(Peer.Body(8, 0x14, Peer.Text("&Dance")), Alice.World.Read());
        }

        [Fact]
        public void MutedMessagesAreDropped()
        {
            using var Admin = Player.Login("admin", "Admin");
            using var Bob = Player.Login("bob", "Bob");
            // The lowercase name bob is matched, and the reply uses the stored capitalisation Bob.
            Assert.Equal(new[] { "Bob has been muted." }, Admin.Say("&Mute bob"));
            Assert.Equal(new[] { "Bob is already muted." }, Admin.Say("&Mute Bob"));
            // Bob first gets the notice that he is muted, then the refusal for the message he
            // tried to send.
            Assert.Equal(new[] { "You have been muted.", "You are muted, your message has not been sent." }, Bob.Say("hello"));
            // Muting also covers the 29/0x73 message, not only the chat that Say sends.
            Bob.Client.Send(Peer.Body(29, 0x73, Peer.Text("guild")));
            Assert.Equal(new[] { "You are muted, your message has not been sent." }, Bob.Say(null));

            Assert.Equal(new[] { "Bob has been unmuted." }, Admin.Say("&UnMute Bob"));
            Assert.Equal(new[] { "Bob is not muted." }, Admin.Say("&UnMute Bob"));
            Assert.Equal(new[] { "You have been unmuted." }, Bob.Say("hello again"));
            // Once Bob is unmuted, his message is handed on again as 8/0x14.
            Assert.Equal(Peer.Body(8, 0x14, Peer.Text("hello again")), Bob.World.Read());

            Assert.Equal(new[] { "Please enter a player to mute. Useage: &Mute >>Player Name<<." }, Admin.Say("&Mute"));
            // The trailing apostrophe alone is enough to trigger the injection reply.
            Assert.Equal(new[] { "No injection thanks. ~Belrarex." }, Admin.Say("&UnMute Bob'"));
            // Bob is not staff, so &Mute is no command for him: nothing comes back and the text
            // goes on as plain chat.
            Assert.Empty(Bob.Say("&Mute Admin"));
            Assert.Equal(Peer.Body(8, 0x14, Peer.Text("&Mute Admin")), Bob.World.Read());
        }

        [Fact]
        public void AntiWhisperDropsWhispersToIt()
        {
            using var Alice = Player.Login("alice", "Alice");
            using var Bob = Player.Login("bob", "Bob");
            Assert.Equal(new[] { "The anti whisper module is currently disabled on you. This means that you can be whispered." }, Bob.Say("&AntiWhisper"));
            // The state word is matched without regard to case, so on and ON both enable the
            // module.
            Assert.Equal(new[] { "Anti whisper module has been enabled." }, Bob.Say("&AntiWhisper on"));
            Assert.Equal(new[] { "Anti whisper module is already enabled." }, Bob.Say("&AntiWhisper ON"));
            Assert.Equal(new[] { "The anti whisper module is currently enabled on you. This means that no one can whisper you." }, Bob.Say("&AntiWhisper"));

            // The target is written bob in lower case yet still matches Bob's setting, and the
            // sender is told why the whisper went nowhere.
            Alice.Client.Send(Peer.Body(8, 0x0C, Peer.Text("bob", 16).Concat(Peer.Text("hi")).ToArray()));
            Assert.Equal(new[] { "Bob has anti whisper enabled and cannot be whispered." }, Alice.Say(null));

            Assert.Equal(new[] { "Anti whisper module has been disabled." }, Bob.Say("&AntiWhisper off"));
            Assert.Equal(new[] { "Anti whisper module is already disabled." }, Bob.Say("&AntiWhisper off"));
            Assert.Equal(new[] { "Sorry that state is not recognised. Useage: &AntiWhisper >>ON/OFF" }, Bob.Say("&AntiWhisper maybe"));
            byte[] Whisper = Peer.Body(8, 0x0C, Peer.Text("bob", 16).Concat(Peer.Text("hi")).ToArray());
            Alice.Client.Send(Whisper);
            // With anti whisper off, the same whisper is forwarded byte for byte.
            Assert.Equal(Whisper, Alice.World.Read());
        }
    }
}
