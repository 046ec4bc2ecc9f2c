/*
 * Interprets chat lines that start with an ampersand as player and staff commands, and answers
 * each one with whispers on the same client connection. HandleCommand splits the raw text on
 * single spaces, compares the first token in lower case against each known command in a fixed
 * order, and treats later tokens as arguments. Text that matches no command is forwarded unchanged
 * to the server as the original packet, and so is a staff command from a caller below its admin
 * level. Commands read and write shared state on Program: the game filter, account and character
 * database contexts, the string config dictionary, the logged-in client list, IRC connections,
 * boss timers and the lottery object. GetMD5Hash supports password changes and GetSlot supports
 * the equipment listing.
 */
using Filter.Database.Account;
using Filter.Database.Character;
using Filter.Database.GameFilter;
using Filter.Networking.Instances;
using Filter.Networking.IRC;
using Filter.Networking.Manager;
using Filter.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Filter.Utilities
{
    /// <summary>
    /// Holds no state of its own; every member is static, and all data the commands touch lives on
    /// Program or on the calling ManagerClient.
    /// </summary>
    class Command
    {
        /// <summary>
        /// Takes the connection that sent the text, the packet it arrived in and the decoded text.
        /// The packet is only used when nothing matches and the line is passed on. Most branches
        /// read ClientSocket.Character, and several read ClientSocket.Account, without checking
        /// them first, so both are expected to be loaded when a command arrives. Each branch
        /// whispers its own reply and then falls out of the if chain; a few return early.
        /// </summary>
        public static void HandleCommand(ManagerClient ClientSocket, Packet ClientPacket, String Command)
        {
            // Splits on each single space, so two spaces in a row produce an empty token. For
            // example, "&info  Bob" puts an empty string in SplitCommand[1] and "Bob" in
            // SplitCommand[2]. Tokens keep their case, and every comparison lowers them first.
            String[] SplitCommand = Command.Split(' ');
            // Lowering the first token makes command names case-insensitive, so "&AntiTrade",
            // "&ANTITRADE" and "&antitrade" all take this branch.
            if (SplitCommand[0].ToLower() == "&antitrade")
            {
                // The anti-trade table works as a set of character numbers: if a row exists for
                // the caller's nCharNo the module is on, and if there is no row it is off.
                // FirstOrDefault gives null when no row exists.
                AntiTrade TradeModule = Program.GameFilterData.AntiTrades.Where(nCharNo => nCharNo.nCharNo == ClientSocket.Character.nCharNo).FirstOrDefault();
                // With no argument the branch only reports the current state and changes nothing.
                if (SplitCommand.Length == 1)
                {
                    if (TradeModule != null)
                    {
                        Echo.SendWhisper(ClientSocket, $"The anti trade module is currently enabled on you. This means that no one can trade you.");
                    }
                    else
                    {
                        Echo.SendWhisper(ClientSocket, $"The anti trade module is currently disabled on you. This means that you can be traded.");
                    }
                }
                else if (SplitCommand[1].ToLower() == "on")
                {
                    // If a row already exists, the branch replies without adding a second one, so
                    // a character never holds more than one anti-trade row through this path.
                    if (TradeModule != null)
                    {
                        Echo.SendWhisper(ClientSocket, $"Anti trade module is already enabled.");
                    }
                    else
                    {
                        // A new row needs only the caller's character number. It is committed at
                        // once with SaveChanges, so the setting lasts after the session ends.
                        TradeModule = new AntiTrade();
                        TradeModule.nCharNo = ClientSocket.Character.nCharNo;
                        Program.GameFilterData.AntiTrades.Add(TradeModule);
                        Program.GameFilterData.SaveChanges();
                        Echo.SendWhisper(ClientSocket, $"Anti trade module has been enabled.");
                    }
                }
                else if (SplitCommand[1].ToLower() == "off")
                {
                    if (TradeModule != null)
                    {
                        // The row is removed by querying again on the found row's character
                        // number, and the delete is committed right away.
                        Program.GameFilterData.AntiTrades.Remove(Program.GameFilterData.AntiTrades.Where(nCharNo => nCharNo.nCharNo == TradeModule.nCharNo).FirstOrDefault());
                        Program.GameFilterData.SaveChanges();
                        Echo.SendWhisper(ClientSocket, $"Anti trade module has been disabled.");
                    }
                    else
                    {
                        Echo.SendWhisper(ClientSocket, $"Anti trade module is already disabled.");
                    }
                }
                else
                {
                    // Any second token other than on or off, in any letter case, lands here.
                    // Tokens after the second are never read, so "&antitrade on now" still turns
                    // the module on.
                    Echo.SendWhisper(ClientSocket, $"Sorry that state is not recognised. Useage: &AntiTrade >>ON/OFF");
                }
            }
            else if (SplitCommand[0].ToLower() == "&antiwhisper")
            {
                // Same structure as the anti-trade branch, backed by the AntiWhispers table. A row
                // for the caller's character number means whispers to them are blocked, and no row
                // means they are allowed.
                AntiWhisper WhisperModule = Program.GameFilterData.AntiWhispers.Where(nCharNo => nCharNo.nCharNo == ClientSocket.Character.nCharNo).FirstOrDefault();
                if (SplitCommand.Length == 1)
                {
                    if (WhisperModule != null)
                    {
                        Echo.SendWhisper(ClientSocket, $"The anti whisper module is currently enabled on you. This means that no one can whisper you.");
                    }
                    else
                    {
                        Echo.SendWhisper(ClientSocket, $"The anti whisper module is currently disabled on you. This means that you can be whispered.");
                    }
                }
                else if (SplitCommand[1].ToLower() == "on")
                {
                    // Turning the module on when a row already exists only replies, so no
                    // duplicate row is created.
                    if (WhisperModule != null)
                    {
                        Echo.SendWhisper(ClientSocket, $"Anti whisper module is already enabled.");
                    }
                    else
                    {
                        // The enabling row holds just the caller's character number and is saved
                        // right away.
                        WhisperModule = new AntiWhisper();
                        WhisperModule.nCharNo = ClientSocket.Character.nCharNo;
                        Program.GameFilterData.AntiWhispers.Add(WhisperModule);
                        Program.GameFilterData.SaveChanges();
                        Echo.SendWhisper(ClientSocket, $"Anti whisper module has been enabled.");
                    }
                }
                else if (SplitCommand[1].ToLower() == "off")
                {
                    if (WhisperModule != null)
                    {

                        // Deletes the caller's anti-whisper row, looked up again by character
                        // number, and commits before confirming.
                        Program.GameFilterData.AntiWhispers.Remove(Program.GameFilterData.AntiWhispers.Where(nCharNo => nCharNo.nCharNo == WhisperModule.nCharNo).FirstOrDefault());
                        Program.GameFilterData.SaveChanges();
                        Echo.SendWhisper(ClientSocket, $"Anti whisper module has been disabled.");
                    }
                    else
                    {
                        Echo.SendWhisper(ClientSocket, $"Anti whisper module is already disabled.");
                    }
                }
                else
                {
                    // Unrecognised states get a usage hint; extra tokens beyond the second are
                    // ignored here too.
                    Echo.SendWhisper(ClientSocket, $"Sorry that state is not recognised. Useage: &AntiWhisper >>ON/OFF");
                }
            }
            else if (SplitCommand[0].ToLower() == "&changepassword")
            {
                // The new password is taken from the second token only, so any text after a space
                // is dropped and never checked or stored.
                if (SplitCommand.Length == 1)
                {
                    Echo.SendWhisper(ClientSocket, $"Please enter a new password. Useage: &ChangePassword >>New Password<<.");
                }
                else if (SplitCommand[1].Length > 31)
                {
                    // Passwords longer than 31 characters are refused. The {0} placeholder is
                    // filled with the actual length, so a 40-character entry reports "Your Length:
                    // 40".
                    Echo.SendWhisper(ClientSocket, "New password too long. Your Length: {0}. Maximum Length: 31.", SplitCommand[1].Length);
                }
                else if (!Injection.IsOnlyLetterOrDigit(SplitCommand[1]))
                {
                    // A password that fails Injection.IsOnlyLetterOrDigit stops here, before any
                    // database access.
                    Echo.SendWhisper(ClientSocket, $"No injection thanks. ~Belrarex.");
                }
                else
                {
                    // Loads the caller's account row from the account context by the session's
                    // nEMID.
                    tAccount Account = Program.AccountData.tAccounts.Where(nEMID => nEMID.nEMID == ClientSocket.Account.nEMID).FirstOrDefault();
                    // The MD5Passwords config entry decides the stored form: a 32-character
                    // lowercase hex digest from GetMD5Hash, or the text as typed.
                    // Convert.ToBoolean on a string accepts "True" or "False" in any letter case
                    // and throws FormatException for any other text.
                    if (Convert.ToBoolean(Program.ConfigValues["MD5Passwords"]))
                    {
                        Account.sUserPass = GetMD5Hash(SplitCommand[1]);
                    }
                    else
                    {
                        Account.sUserPass = SplitCommand[1];
                    }
                    // Attaching the row and flagging only sUserPass as modified makes SaveChanges
                    // write that single column, not the whole account row.
                    Program.AccountData.tAccounts.Attach(Account);
                    var Entry = Program.AccountData.Entry(Account);
                    Entry.Property(Propery => Propery.sUserPass).IsModified = true;
                    Program.AccountData.SaveChanges();
                    // The connection's account is reloaded only after SaveChanges has committed,
                    // so the reload sees the new value.
                    ClientSocket.ReloadAccount();

                    Echo.SendWhisper(ClientSocket, "Your password has been updated to {0}.", SplitCommand[1]);
                }
            }
            else if (SplitCommand[0].ToLower() == "&equipment")
            {
                // With no name given, the branch replies with usage text and does no lookup.
                if (SplitCommand.Length == 1)
                {
                    Echo.SendWhisper(ClientSocket, $"Please enter a players name. Useage: &Equipment >>Player Name<<.");
                }
                else if (SplitCommand[1].Length > 31 || !Injection.IsOnlyLetterOrDigit(SplitCommand[1]))
                {
                    Echo.SendWhisper(ClientSocket, $"No injection thanks. ~Belrarex.");
                }
                else
                {
                    // AsEnumerable moves filtering into memory. Character rows are streamed and
                    // compared with ToLower in C# until the first match, so the match ignores case
                    // whatever the database collation is. If two names differ only in case, the
                    // first row returned wins.
                    var SearchCharacter = Program.CharacterData.tCharacters.AsEnumerable().Where(sID => sID.sID.ToLower() == SplitCommand[1].ToLower()).FirstOrDefault();
                    if (SearchCharacter == null)
                    {
                        // The reply echoes the typed input, not a stored name, because no stored
                        // row was found.
                        Echo.SendWhisper(ClientSocket, "Player does not exist, please make sure you typed the name correctly. Input: {0}.", SplitCommand[1]);
                    }
                    else
                    {
                        // Selects the found character's items whose nStorageType is 8. The query
                        // runs in the database and ToList materialises the result. Within that
                        // set, nStorage is the value GetSlot turns into a slot label.
                        List<tItem> Equipment = Program.CharacterData.tItems.Where(nOwner => nOwner.nOwner == SearchCharacter.nCharNo).Where(nStorageType => nStorageType.nStorageType == 8).ToList();
                        // An empty list goes to the "nothing equiped" reply. Otherwise a header is
                        // sent first, using the stored name's capitalisation.
                        if (Equipment != null && Equipment.Count > 0)
                        {
                            Echo.SendWhisper(ClientSocket, "{0} has the following equiped:", SearchCharacter.sID);
                            foreach (tItem SearchItem in Equipment)
                            {
                                // GetSlot is called once for the test and again for the text.
                                // Items whose nStorage has no eEquipmentSlot case return "Unknown"
                                // and are skipped, so the header can appear with no lines under
                                // it.
                                if (GetSlot(SearchItem.nStorage) != "Unknown")
                                {
                                    // The item's display name comes from indexing
                                    // Program.ItemNames directly with nItemID.
                                    Echo.SendWhisper(ClientSocket, "- {0}: {1}.", GetSlot(SearchItem.nStorage), Program.ItemNames[SearchItem.nItemID]);
                                }
                            }
                        }
                        else
                        {
                            Echo.SendWhisper(ClientSocket, "{0} seems to have nothing equiped.", SearchCharacter.sID);
                        }
                    }
                }
            }
            else if (SplitCommand[0].ToLower() == "&expclear")
            {
                // The countdown blocks the handling thread with Thread.Sleep for one second
                // between whispers. About five seconds pass before the EXPClear row is written and
                // the client is disconnected.
                Echo.SendWhisper(ClientSocket, "You will be disconnected in 5 seconds.");
                Thread.Sleep(1000);
                Echo.SendWhisper(ClientSocket, "You will be disconnected in 4 seconds.");
                Thread.Sleep(1000);
                Echo.SendWhisper(ClientSocket, "You will be disconnected in 3 seconds.");
                Thread.Sleep(1000);
                Echo.SendWhisper(ClientSocket, "You will be disconnected in 2 seconds.");
                Thread.Sleep(1000);
                Echo.SendWhisper(ClientSocket, "You will be disconnected in 1 seconds");
                Thread.Sleep(1000);
                Echo.SendWhisper(ClientSocket, $"You will be disconnected to fix your exp.");
                // The EXPClear row for the character is committed before Disconnect, so it is
                // already stored when the session ends.
                EXPClear EXPLogIn = new EXPClear();
                EXPLogIn.nCharNo = ClientSocket.Character.nCharNo;
                Program.GameFilterData.EXPClears.Add(EXPLogIn);
                Program.GameFilterData.SaveChanges();
                ClientSocket.Disconnect();
            }
            else if (SplitCommand[0].ToLower() == "&help")
            {
                // Page 1 is also the default when no page is given. Page tokens are compared
                // exactly, so "01" or "one" falls through to the usage reply at the end.
                if (SplitCommand.Length == 1 || SplitCommand[1] == "1")
                {
                    Echo.SendWhisper(ClientSocket, "The following commands can be used:");
                    Echo.SendWhisper(ClientSocket, "&AntiTrade >>ON/OFF<< - Stops people trading you.");
                    Echo.SendWhisper(ClientSocket, "&AntiWhisper >>ON/OFF<< - Gets a list of anti whisper commands.");
                    Echo.SendWhisper(ClientSocket, "&ChangePassword >>New Password<< - Changes your password.");
                    Echo.SendWhisper(ClientSocket, "&Equipment >>Player Name<< - Gets the equiped items of a player.");
                    Echo.SendWhisper(ClientSocket, "&ExpClear - Disconnects you and sets your exp to 0.");
                    Echo.SendWhisper(ClientSocket, "Page 1/3 To access other pages type &Help >>Page Number<<.");
                }
                else if (SplitCommand[1] == "2")
                {
                    Echo.SendWhisper(ClientSocket, "The following commands can be used:");
                    Echo.SendWhisper(ClientSocket, "&Info >>Player Name<< - Gets information about a player.");
                    Echo.SendWhisper(ClientSocket, "&IRC - Gets a list of IRC commands.");
                    Echo.SendWhisper(ClientSocket, "&Link - Gets a list of available links.");
                    Echo.SendWhisper(ClientSocket, "&Lottery - Gets a list of available lottery commands.");
                    Echo.SendWhisper(ClientSocket, "&Online - Gets total number of players online.");
                    Echo.SendWhisper(ClientSocket, "Page 2/3 To access other pages type &Help >>Page Number<<.");
                }
                else if (SplitCommand[1] == "3")
                {
                    Echo.SendWhisper(ClientSocket, "The following commands can be used:");
                    Echo.SendWhisper(ClientSocket, "&Ping - Pings the server.");
                    Echo.SendWhisper(ClientSocket, "&PlayerOnline >>Player Name<< - Tells you if a player is online.");
                    Echo.SendWhisper(ClientSocket, "&RespawnTime >>Boss Name<< - Gets the status of a world boss.");
                    Echo.SendWhisper(ClientSocket, "&RequireHelp - Sends a message to a active staff member for you.");
                    Echo.SendWhisper(ClientSocket, "&Unstuck - Disconnects you from the server and moves you to Bera.");
                    Echo.SendWhisper(ClientSocket, "Page 3/3 To access other pages type &Help >>Page Number<<.");
                }
                else if (SplitCommand[1].ToLower() == "staff" && ClientSocket.Character.nAdminLevel >= Convert.ToInt32(Program.ConfigValues["Connection_AdminLevel"]))
                {
                    // This branch is reached only when the second token is "staff" and the
                    // caller's nAdminLevel meets Connection_AdminLevel. Anyone else typing "&help
                    // staff" gets the generic usage reply. Two tokens mean no page was given,
                    // which shows staff page 1.
                    if (SplitCommand.Length == 2 || SplitCommand[2].ToLower() == "1")
                    {
                        Echo.SendWhisper(ClientSocket, "The following commands can be used:");
                        // The bracketed numbers for KickOut, Mute and UnMute, and for WorldMessage
                        // on page 2, match the admin levels that the matching command branches in
                        // this method test.
                        Echo.SendWhisper(ClientSocket, "&Jail >>Player Name<< >>Time (Hours)<< - Jails a player for the time specified. Default hours: 6.");
                        Echo.SendWhisper(ClientSocket, "&KickOut >>Player Name<< [10] - Kicks a player from the server.");
                        Echo.SendWhisper(ClientSocket, "&Mute >>Player Name<< [50] - Mutes a player.");
                        Echo.SendWhisper(ClientSocket, "&SpawnMob >>Mob Index<< >>Mob Amount<< [50] - Spawns mobs.");
                        Echo.SendWhisper(ClientSocket, "&UnMute >>Player Name<< [50] - Unmutes a player.");
                        Echo.SendWhisper(ClientSocket, "Page 1/2 To access other pages type &Help Staff >>Page Number<<.");
                    }
                    else if (SplitCommand[2].ToLower() == "2")
                    {
                        Echo.SendWhisper(ClientSocket, "The following commands can be used:");
                        Echo.SendWhisper(ClientSocket, "&WorldMessage >>Message<< [10] - Sends a world message.");
                        Echo.SendWhisper(ClientSocket, "Page 2/2 To access other pages type &Help Staff >>Page Number<<.");
                    }
                    else
                    {
                        // Reached for any staff page token other than 1 or 2.
                        Echo.SendWhisper(ClientSocket, "Sorry i dont understand. Useage: &Help Staff >>Page Number<<.");
                    }
                }
                else
                {
                    // Reached for unknown page tokens, and for "staff" when the caller is below
                    // Connection_AdminLevel.
                    Echo.SendWhisper(ClientSocket, "Sorry i dont understand. Useage: &Help >>Page Number<<.");
                }
            }
            else if (SplitCommand[0].ToLower() == "&info")
            {
                // The info lookup uses the same name guard and the same case-insensitive,
                // in-memory search as the equipment branch.
                if (SplitCommand.Length == 1)
                {
                    Echo.SendWhisper(ClientSocket, $"Please enter a players name. Useage: &Info >>Player Name<<.");
                }
                else if (SplitCommand[1].Length > 31 || !Injection.IsOnlyLetterOrDigit(SplitCommand[1]))
                {
                    Echo.SendWhisper(ClientSocket, $"No injection thanks. ~Belrarex.");
                }
                else
                {
                    var InfoCharacter = Program.CharacterData.tCharacters.AsEnumerable().Where(sID => sID.sID.ToLower() == SplitCommand[1].ToLower()).FirstOrDefault();
                    if (InfoCharacter == null)
                    {
                        Echo.SendWhisper(ClientSocket, "Player does not exist, please make sure you typed the name correctly. Input: {0}.", SplitCommand[1]);
                    }
                    else
                    {
                        // Reload re-reads the row from the database into the tracked entity.
                        // Level, fame, money and stats therefore show current stored values rather
                        // than what the long-lived context cached earlier.
                        Program.CharacterData.Entry(InfoCharacter).Reload();
                        // Class and gender come from the character's shape row, which is reloaded
                        // in the same way before use.
                        var InfoShape = Program.CharacterData.tCharacterShapes.Where(nCharNo => nCharNo.nCharNo == InfoCharacter.nCharNo).FirstOrDefault();
                        Program.CharacterData.Entry(InfoShape).Reload();
                        Echo.SendWhisper(ClientSocket, "Information about {0}:", InfoCharacter.sID);
                        Echo.SendWhisper(ClientSocket, "Level: {0}", InfoCharacter.nLevel);
                        Echo.SendWhisper(ClientSocket, "Fame: {0}", InfoCharacter.nFame);
                        // nMoney is passed through Money.ConvertMoney to get its display form.
                        Echo.SendWhisper(ClientSocket, "Money: {0}", Money.ConvertMoney(InfoCharacter.nMoney));
                        Echo.SendWhisper(ClientSocket, "STR: {0}", InfoCharacter.nStrength);
                        Echo.SendWhisper(ClientSocket, "DEX: {0}", InfoCharacter.nDexterity);
                        Echo.SendWhisper(ClientSocket, "END: {0}", InfoCharacter.nConstitute);
                        Echo.SendWhisper(ClientSocket, "INT: {0}", InfoCharacter.nIntelligence);
                        Echo.SendWhisper(ClientSocket, "SPR: {0}", InfoCharacter.nMentalPower);
                        // The class label is found by indexing Program.ClassNames with the shape's
                        // nClass value.
                        Echo.SendWhisper(ClientSocket, "Class: {0}", Program.ClassNames[InfoShape.nClass]);
                        // An nGender of 1 prints Male, and every other value prints Female.
                        if (InfoShape.nGender == 1)
                        {
                            Echo.SendWhisper(ClientSocket, $"Gender: Male");
                        }
                        else
                        {
                            Echo.SendWhisper(ClientSocket, $"Gender: Female");
                        }
                        // Guild membership, academy membership and marriage are each optional.
                        // Each row is reloaded only when found, so a missing row is simply left
                        // out of the output.
                        var InfoGuildMember = Program.CharacterData.tGuildMembers.Where(nCharNo => nCharNo.nCharNo == InfoCharacter.nCharNo).FirstOrDefault();
                        if (InfoGuildMember != null)
                        {
                            Program.CharacterData.Entry(InfoGuildMember).Reload();
                        }
                        var InfoAcdemyMember = Program.CharacterData.tGuildAcademyMembers.Where(nCharNo => nCharNo.nCharNo == InfoCharacter.nCharNo).FirstOrDefault();
                        if (InfoAcdemyMember != null)
                        {
                            Program.CharacterData.Entry(InfoAcdemyMember).Reload();
                        }
                        // Marriage rows with nStatus 0 are filtered out, so a character whose only
                        // row has status 0 is reported as "Alone".
                        var InfoMarriage = Program.CharacterData.tMarriages.Where(nCharNo => nCharNo.nCharNo == InfoCharacter.nCharNo).Where(nStatus => nStatus.nStatus != 0).FirstOrDefault();
                        if (InfoMarriage != null)
                        {
                            Program.CharacterData.Entry(InfoMarriage).Reload();
                        }
                        // GuildShown gives guild membership priority. The academy line appears
                        // only when no guild name was printed, which also covers a membership row
                        // whose guild row no longer exists.
                        Boolean GuildShown = false;
                        if (InfoGuildMember != null)
                        {
                            var InfoGuild = Program.CharacterData.tGuilds.Where(nNo => nNo.nNo == InfoGuildMember.nNo).FirstOrDefault();
                            if (InfoGuild != null)
                            {
                                Program.CharacterData.Entry(InfoGuild).Reload();
                                Echo.SendWhisper(ClientSocket, "Guild: {0}", InfoGuild.sName);
                                GuildShown = true;
                            }
                        }
                        if (!GuildShown && InfoAcdemyMember != null)
                        {
                            // The academy's display name is taken from tGuilds, matched on the
                            // academy membership's nNo.
                            var InfoGuild = Program.CharacterData.tGuilds.Where(nNo => nNo.nNo == InfoAcdemyMember.nNo).FirstOrDefault();
                            if (InfoGuild != null)
                            {
                                Program.CharacterData.Entry(InfoGuild).Reload();
                                Echo.SendWhisper(ClientSocket, "Academy: {0}", InfoGuild.sName);
                            }
                        }
                        if (InfoMarriage != null)
                        {
                            Echo.SendWhisper(ClientSocket, $"Marriage Status: In relationship");
                            // The partner is looked up by nPartnerCharNo. If that character row is
                            // missing, only the status line is sent.
                            var InfoMarriedCharacter = Program.CharacterData.tCharacters.Where(nCharNo => nCharNo.nCharNo == InfoMarriage.nPartnerCharNo).FirstOrDefault();
                            if (InfoMarriedCharacter != null)
                            {
                                Program.CharacterData.Entry(InfoMarriedCharacter).Reload();
                                // Status 1 labels the other character "Partner", and any other
                                // non-zero status labels them "Spouse". The status line above is
                                // the same either way.
                                if (InfoMarriage.nStatus == 1)
                                {
                                    Echo.SendWhisper(ClientSocket, "Partner name: {0}", InfoMarriedCharacter.sID);
                                }
                                else
                                {
                                    Echo.SendWhisper(ClientSocket, "Spouse name: {0}", InfoMarriedCharacter.sID);
                                }
                            }
                        }
                        else
                        {
                            Echo.SendWhisper(ClientSocket, $"Marriage Status: Alone");
                        }
                    }
                }
            }
            else if (SplitCommand[0].ToLower() == "&irc")
            {
                // IRC_Enabled is checked before anything else, so when it is off even the
                // sub-command list is hidden.
                if (!Convert.ToBoolean(Program.ConfigValues["IRC_Enabled"]))
                {
                    Echo.SendWhisper(ClientSocket, $"The IRC is not enabled on this server.");
                }
                else if (SplitCommand.Length == 1)
                {
                    Echo.SendWhisper(ClientSocket, "The following sub-commands can be used:");
                    Echo.SendWhisper(ClientSocket, "&IRC Servers - Shows a list of servers you can send messages to.");
                    Echo.SendWhisper(ClientSocket, "&IRC Status >>Server Name<< - Tells you if a server is connected.");
                    Echo.SendWhisper(ClientSocket, "&IRC Whisper >>Server Name<< >>Player Name<< - Sends a whisper to the player on specified server.");
                    Echo.SendWhisper(ClientSocket, "&IRC WorldMessage >>Server Name<< - Sends a message to the entire server specified.");
                    // This line is shown to callers at admin level 1 or higher and prints the
                    // configured IRC_AdminLevel as the requirement. The restart branch below
                    // checks that configured level.
                    if (ClientSocket.Character.nAdminLevel >= 1)
                    {
                        Echo.SendWhisper(ClientSocket, "&IRC Restart [{0}] - Restarts the IRC.", Program.ConfigValues["IRC_AdminLevel"]);
                    }
                }
                else if (SplitCommand[1].ToLower() == "servers")
                {
                    // Program.IRCConnections holds the live connections. An empty collection means
                    // none are up at the moment.
                    if (Program.IRCConnections.Count == 0)
                    {
                        Echo.SendWhisper(ClientSocket, $"There are no servers connected to the IRC.");
                    }
                    else
                    {
                        Echo.SendWhisper(ClientSocket, $"The servers currently connected are:");
                        // Each key is a server number used to build a config key. Key 2, for
                        // example, reads IRC2_CheckName for the displayed name.
                        foreach (Int32 ServerNo in Program.IRCConnections.Keys)
                        {
                            Echo.SendWhisper(ClientSocket, "- {0}", Program.ConfigValues[$"IRC{ServerNo}_CheckName"]);
                        }
                    }
                }
                else if (SplitCommand[1].ToLower() == "status")
                {
                    if (SplitCommand.Length == 2)
                    {
                        Echo.SendWhisper(ClientSocket, "Please enter a server to check the status of. Useage: &IRC Status >>Server Name<<.");
                    }
                    else
                    {
                        // First pass: if a live connection's configured name equals the requested
                        // name, ignoring case, the server is reported connected and the method
                        // returns at once. TryGetValue skips connection numbers that have no name
                        // entry instead of throwing.
                        foreach (Int32 ServerNo in Program.IRCConnections.Keys)
                        {
                            if (Program.ConfigValues.TryGetValue($"IRC{ServerNo}_CheckName", out String CheckName) && SplitCommand[2].ToLower() == CheckName.ToLower())
                            {
                                Echo.SendWhisper(ClientSocket, $"The server is currently connected.");
                                return;
                            }
                        }
                        // Second pass over numbers 1 through IRC_Count. With IRC_Count 3 it tries
                        // IRC1_CheckName, IRC2_CheckName and IRC3_CheckName. A match here is a
                        // configured server that the first pass did not find live, so it is
                        // reported disconnected. The not-found reply is sent only when the last
                        // number is reached, its name entry exists and it does not match.
                        for (Int32 ServerNo = 1; ServerNo < Convert.ToInt32(Program.ConfigValues["IRC_Count"]) + 1; ServerNo++)
                        {
                            if (Program.ConfigValues.TryGetValue($"IRC{ServerNo}_CheckName", out String CheckName))
                            {
                                Console.WriteLine(CheckName);
                                if (SplitCommand[2].ToLower() == CheckName.ToLower())
                                {
                                    Echo.SendWhisper(ClientSocket, $"The server is currently disconnected.");
                                    return;
                                }
                                else if (ServerNo == Convert.ToInt32(Program.ConfigValues["IRC_Count"]))
                                {
                                    Echo.SendWhisper(ClientSocket, $"Server not found. Please type &IRC Servers.");
                                }
                            }
                        }
                    }
                }
                else if (SplitCommand[1].ToLower() == "restart" && ClientSocket.Character.nAdminLevel >= Convert.ToInt32(Program.ConfigValues["IRC_AdminLevel"]))
                {
                    // Reached only when the caller meets IRC_AdminLevel. Lower levels typing
                    // "restart" get the unrecognised-command reply below.
                    Echo.SendWhisper(ClientSocket, $"Restarting the IRC...");
                    // IRC_MainServer sets the role. The main server rebuilds its listener through
                    // IRCListen.Recreate with IRCRecon.Restart. Any other server drops its client
                    // link and opens a new IRCServer to IRC_ConnectIP.
                    if (Convert.ToBoolean(Program.ConfigValues["IRC_MainServer"]))
                    {
                        Program.IRCListen.Recreate(IRCRecon.Restart);
                        Echo.SendWhisper(ClientSocket, $"IRC successfully restarted.");
                    }
                    else
                    {
                        // The old link is disconnected before the replacement is created and
                        // stored on Program.IRCConnect, so the old one is closed even if the new
                        // one fails to connect.
                        Program.IRCConnect.Disconnect();
                        Program.IRCConnect = new IRCServer(Program.ConfigValues["IRC_ConnectIP"]);
                        // An IsConnected value of 0 is treated as success, and any non-zero value
                        // gives the failure reply.
                        if (Program.IRCConnect.IsConnected != 0)
                        {
                            Echo.SendWhisper(ClientSocket, $"Could not connect to IRC server.");
                        }
                        else
                        {
                            Echo.SendWhisper(ClientSocket, $"IRC successfully restarted.");
                        }
                    }
                }
                else
                {
                    Echo.SendWhisper(ClientSocket, $"Sorry i dont recognise that command, please type &IRC for commands.");
                }
            }
            else if (SplitCommand[0].ToLower() == "&link")
            {
                // Links are numbered from 1 to Link_Count, and each has a Link{n}_CheckName entry.
                // With Link_Count 2 the list shows the names stored under Link1_CheckName and
                // Link2_CheckName.
                if (SplitCommand.Length == 1)
                {
                    Echo.SendWhisper(ClientSocket, $"Please speify the link you require:");
                    for (Int32 index = 1; index < Convert.ToInt32(Program.ConfigValues["Link_Count"]) + 1; index++)
                    {
                        Echo.SendWhisper(ClientSocket, "&Link {0}.", Program.ConfigValues[$"Link{index}_CheckName"]);
                    }
                }
                else
                {
                    // The typed name is matched against each check name, ignoring case. The first
                    // match sends that link's Link{n}_Text and returns, so the not-found reply
                    // after the loop runs only when nothing matched.
                    for (Int32 index = 1; index < Convert.ToInt32(Program.ConfigValues["Link_Count"]) + 1; index++)
                    {
                        if (Program.ConfigValues[$"Link{index}_CheckName"].ToLower() == SplitCommand[1].ToLower())
                        {
                            Echo.SendWhisper(ClientSocket, Program.ConfigValues[$"Link{index}_Text"]);
                            return;
                        }
                    }
                    Echo.SendWhisper(ClientSocket, "Link not found. Input: {0}.", SplitCommand[1]);
                }
            }
            else if (SplitCommand[0].ToLower() == "&lottery")
            {
                // Lottery_Enabled gates every lottery sub-command, including the help list.
                if (!Convert.ToBoolean(Program.ConfigValues["Lottery_Enabled"]))
                {
                    Echo.SendWhisper(ClientSocket, $"The lottery system is not enabled on this server.");
                }
                else if (SplitCommand.Length == 1)
                {
                    Echo.SendWhisper(ClientSocket, "The following sub-commands can be used:");
                    // Lottery_MaxTickets is shown as the maximum. The buy branch applies it both
                    // to a single purchase and to the running total an account may hold.
                    Echo.SendWhisper(ClientSocket, "&Lottery Buy >>Ticket Amount<< - Buys lottery tickets. Maximum: {0}.", Program.ConfigValues["Lottery_MaxTickets"]);
                    Echo.SendWhisper(ClientSocket, "&Lottery Draw - Checks when the lottery will be drawn.");
                    Echo.SendWhisper(ClientSocket, "&Lottery Jackpot - Shows you how much you could win.");
                    Echo.SendWhisper(ClientSocket, "&Lottery Status - Checks how many lottery tickets you bought.");
                    // Listed for callers at admin level 1 or higher; the forcedraw branch itself
                    // checks for level 50.
                    if (ClientSocket.Character.nAdminLevel >= 1)
                    {
                        Echo.SendWhisper(ClientSocket, "&Lottery ForceDraw [50] - Draws the lottery.");
                    }
                }
                else if (SplitCommand[1].ToLower() == "buy")
                {
                    // Buy validation runs in order: amount present, length and character check,
                    // digits only, Int32 test, then not above Lottery_MaxTickets. Each failure
                    // whispers a reason and stops, so Convert.ToInt32 runs only on a token that
                    // passed the earlier checks.
                    if (SplitCommand.Length == 2)
                    {
                        Echo.SendWhisper(ClientSocket, $"Please enter the amount of tickets you would like to buy. Useage: &Lottery Buy >>Ticket Amount<<.");
                    }
                    else if (SplitCommand[2].Length > 31 || !Injection.IsOnlyLetterOrDigit(SplitCommand[2]))
                    {
                        Echo.SendWhisper(ClientSocket, $"No injection thanks. ~Belrarex.");
                    }
                    else if (!Injection.IsOnlyDigit(SplitCommand[2]))
                    {
                        // The digit check and the Int32 check send the same reply, echoing the
                        // input.
                        Echo.SendWhisper(ClientSocket, "Please enter a valid amount. Input: {0}.", SplitCommand[2]);
                    }
                    else if (!Injection.IsInt32(SplitCommand[2]))
                    {
                        Echo.SendWhisper(ClientSocket, "Please enter a valid amount. Input: {0}.", SplitCommand[2]);
                    }
                    else if (Convert.ToInt32(SplitCommand[2]) > Convert.ToInt32(Program.ConfigValues["Lottery_MaxTickets"]))
                    {
                        Echo.SendWhisper(ClientSocket, "Sorry you cant buy more then {0} tickets. Input: {1}.", Program.ConfigValues["Lottery_MaxTickets"], SplitCommand[2]);
                    }
                    else
                    {
                        // Tickets are keyed by account (nEMID), not by character, so every
                        // character on one account shares one ticket count. No row means this is
                        // the account's first purchase.
                        LotteryTicket ClientTickets = Program.GameFilterData.LotteryTickets.Where(nUserNo => nUserNo.nUserNo == ClientSocket.Account.nEMID).FirstOrDefault();
                        if (ClientTickets == null)
                        {
                            ClientTickets = new LotteryTicket();
                            ClientTickets.nUserNo = ClientSocket.Account.nEMID;
                            ClientTickets.TicketCount = Convert.ToInt32(SplitCommand[2]);
                            // Payment comes from the account's tUserMoneys row, found by the same
                            // nEMID. The replies call this balance the storage.
                            tUserMoney ClientMoney = Program.CharacterData.tUserMoneys.Where(nUserNo => nUserNo.nUserNo == ClientSocket.Account.nEMID).FirstOrDefault();
                            if (ClientMoney != null)
                            {
                                // Reload refreshes the balance from the database before the
                                // affordability test, so changes since the context first loaded
                                // the row are counted.
                                Program.CharacterData.Entry(ClientMoney).Reload();
                                if(ClientMoney != null)
                                {
                                    // The cost is amount × Lottery_Price in Int32. At a price of
                                    // 10000, 5 tickets cost 50000. With a balance of 32000 the
                                    // reply reports a need of 50000 − 32000 = 18000 and a balance
                                    // of 32000, both formatted by Money.ConvertMoney.
                                    if(Convert.ToInt32(SplitCommand[2]) * Convert.ToInt32(Program.ConfigValues["Lottery_Price"]) > ClientMoney.nUserMoney)
                                    {
                                        Echo.SendWhisper(ClientSocket, "You do not have the right amount of money in your storage. Need: {0}. Have: {1}.", Money.ConvertMoney((Convert.ToInt32(SplitCommand[2]) * Convert.ToInt32(Program.ConfigValues["Lottery_Price"])) - ClientMoney.nUserMoney), Money.ConvertMoney(ClientMoney.nUserMoney));
                                    }
                                    else
                                    {
                                        // The balance on the tracked money row is reduced and
                                        // saved through the character context first. The new
                                        // ticket row is then added and saved through the game
                                        // filter context, in a separate SaveChanges call.
                                        ClientMoney = Program.CharacterData.tUserMoneys.Where(nUserNo => nUserNo.nUserNo == ClientMoney.nUserNo).FirstOrDefault();
                                        ClientMoney.nUserMoney = ClientMoney.nUserMoney - (Convert.ToInt32(SplitCommand[2]) * Convert.ToInt32(Program.ConfigValues["Lottery_Price"]));
                                        Program.CharacterData.SaveChanges();
                                        ClientTickets = new LotteryTicket();
                                        ClientTickets.nUserNo = ClientSocket.Account.nEMID;
                                        ClientTickets.TicketCount = Convert.ToInt32(SplitCommand[2]);
                                        Program.GameFilterData.LotteryTickets.Add(ClientTickets);
                                        Program.GameFilterData.SaveChanges();
                                        Echo.SendWhisper(ClientSocket, "You bought {0} lottery tickets. Good Luck.", SplitCommand[2]);
                                    }
                                }
                                else
                                {
                                    Echo.SendWhisper(ClientSocket, $"There was a problem loading your storage, please try again.");
                                }
                            }
                            else
                            {
                                // With no money row, nothing is written to either context and no
                                // ticket row is added.
                                Echo.SendWhisper(ClientSocket, $"I cannot find your storage, please place some money in and try again.");
                            }
                        }
                        else
                        {
                            // For an existing holder the cap applies to the new total. Holding 8
                            // with a maximum of 10, buying 3 makes 11 and is refused, while buying
                            // 2 makes 10 and goes through.
                            if (ClientTickets.TicketCount + Convert.ToInt32(SplitCommand[2]) > Convert.ToInt32(Program.ConfigValues["Lottery_MaxTickets"]))
                            {
                                Echo.SendWhisper(ClientSocket, "You currently have {0} tickets, you cannot buy {1} more. You can only buy {2} maximum.", ClientTickets.TicketCount, SplitCommand[2], Convert.ToInt32(Program.ConfigValues["Lottery_MaxTickets"]));
                            }
                            else
                            {
                                // The balance check and the shortfall reply work as on the
                                // first-purchase path: the balance is reloaded, then compared with
                                // amount × Lottery_Price.
                                tUserMoney ClientMoney = Program.CharacterData.tUserMoneys.Where(nUserNo => nUserNo.nUserNo == ClientSocket.Account.nEMID).FirstOrDefault();
                                if (ClientMoney != null)
                                {
                                    Program.CharacterData.Entry(ClientMoney).Reload();
                                    if (Convert.ToInt32(SplitCommand[2]) * Convert.ToInt32(Program.ConfigValues["Lottery_Price"]) > ClientMoney.nUserMoney)
                                    {
                                        Echo.SendWhisper(ClientSocket, "You do not have the right amount of money in your storage. Need: {0}. Have: {1}.", Money.ConvertMoney((Convert.ToInt32(SplitCommand[2]) * Convert.ToInt32(Program.ConfigValues["Lottery_Price"])) - ClientMoney.nUserMoney), Money.ConvertMoney(ClientMoney.nUserMoney));
                                    }
                                    else
                                    {
                                        ClientMoney = Program.CharacterData.tUserMoneys.Where(nUserNo => nUserNo.nUserNo == ClientMoney.nUserNo).FirstOrDefault();
                                        ClientMoney.nUserMoney = ClientMoney.nUserMoney - (Convert.ToInt32(SplitCommand[2]) * Convert.ToInt32(Program.ConfigValues["Lottery_Price"]));
                                        // Attaching the row and flagging only nUserMoney as
                                        // modified makes this SaveChanges update the balance
                                        // column alone.
                                        Program.CharacterData.tUserMoneys.Attach(ClientMoney);
                                        var MoneyEntry = Program.CharacterData.Entry(ClientMoney);
                                        MoneyEntry.Property(Propery => Propery.nUserMoney).IsModified = true;
                                        Program.CharacterData.SaveChanges();
                                        // The ticket row is fetched again by the money row's
                                        // nUserNo, which is the caller's nEMID here. Its count
                                        // becomes the previous count plus the purchase: 4 held
                                        // plus 3 bought stores 7, and only TicketCount is flagged
                                        // for the update.
                                        var LotteryTickets = Program.GameFilterData.LotteryTickets.Where(nUserNo => nUserNo.nUserNo == ClientMoney.nUserNo).FirstOrDefault();
                                        LotteryTickets.TicketCount = ClientTickets.TicketCount + Convert.ToInt32(SplitCommand[2]);
                                        Program.GameFilterData.LotteryTickets.Attach(LotteryTickets);
                                        var TicketsEntry = Program.GameFilterData.Entry(LotteryTickets);
                                        TicketsEntry.Property(Propery => Propery.TicketCount).IsModified = true;
                                        Program.GameFilterData.SaveChanges();
                                        Echo.SendWhisper(ClientSocket, "You bought {0} lottery tickets. Good Luck.", SplitCommand[2]);
                                    }
                                }
                                else
                                {
                                    Echo.SendWhisper(ClientSocket, $"There was a problem loading your storage, please try again.");
                                }
                            }
                        }
                    }
                }
                else if (SplitCommand[1].ToLower() == "draw")
                {
                    // The remaining-time text comes from the shared Program.TheLottery object.
                    Echo.SendWhisper(ClientSocket, "The lottery will be drawn in: {0}.", Program.TheLottery.LotteryTime());
                }
                else if (SplitCommand[1].ToLower() == "jackpot")
                {
                    // Adds up TicketCount over every ticket row and multiplies the sum by
                    // Lottery_Price. Rows holding 2, 5 and 1 tickets at a price of 1000 give 8 ×
                    // 1000 = 8000. With no rows the jackpot is 0.
                    List<LotteryTicket> TotalLottery = Program.GameFilterData.LotteryTickets.ToList();
                    Int32 LotteryTotal = 0;
                    foreach(LotteryTicket SearchTicket in TotalLottery)
                    {
                        LotteryTotal = LotteryTotal + SearchTicket.TicketCount;
                    }
                    Echo.SendWhisper(ClientSocket, "There is a total of {0} in the lottery.", Money.ConvertMoney(LotteryTotal * Convert.ToInt32(Program.ConfigValues["Lottery_Price"])));
                }
                else if (SplitCommand[1].ToLower() == "status")
                {
                    // Status is per account, so any character on the account sees the same count.
                    LotteryTicket ClientTickets = Program.GameFilterData.LotteryTickets.Where(nUserNo => nUserNo.nUserNo == ClientSocket.Account.nEMID).FirstOrDefault();
                    if (ClientTickets != null)
                    {
                        Echo.SendWhisper(ClientSocket, "You currently have {0} tickets.", ClientTickets.TicketCount);
                    }
                    else
                    {
                        Echo.SendWhisper(ClientSocket, $"You have not bought any tickets yet.");
                    }
                }
                else if (SplitCommand[1].ToLower() == "forcedraw" && ClientSocket.Character.nAdminLevel >= 50)
                {
                    // Requires admin level 50. The draw runs on this thread by calling the lottery
                    // timer's elapsed handler directly, with null as both sender and event
                    // arguments.
                    Echo.SendWhisper(ClientSocket, $"Force drawing the lottery...");
                    Program.TheLottery.LotteryTimer_Elapsed(null, null);
                }
                else
                {
                    Echo.SendWhisper(ClientSocket, $"Sorry i dont recognise that command, please type &Lottery for commands.");
                }
            }
            else if (SplitCommand[0].ToLower() == "&online")
            {
                // This count does not filter on Character, so every entry in
                // Program.ManagerLoggedIn is counted, including connections that have no character
                // loaded yet.
                Echo.SendWhisper(ClientSocket, "There are a total of {0} currently playing.", Program.ManagerLoggedIn.Count);
            }
            else if (SplitCommand[0].ToLower() == "&ping")
            {
                Echo.SendWhisper(ClientSocket, $"Pong");
            }
            else if (SplitCommand[0].ToLower() == "&playeronline")
            {
                if (SplitCommand.Length == 1)
                {
                    Echo.SendWhisper(ClientSocket, $"Player enter a player to check the status of. Useage: &PlayerOnline >>Player Name<<.");
                }
                else if (SplitCommand[1].Length > 31 || !Injection.IsOnlyLetterOrDigit(SplitCommand[1]))
                {
                    Echo.SendWhisper(ClientSocket, $"No injection thanks. ~Belrarex.");
                }
                else
                {
                    // The name must exist in tCharacters before online status is checked, so an
                    // unknown name gets the does-not-exist reply rather than "offline".
                    var CheckCharacter = Program.CharacterData.tCharacters.AsEnumerable().Where(sID => sID.sID.ToLower() == SplitCommand[1].ToLower()).FirstOrDefault();
                    if (CheckCharacter == null)
                    {
                        Echo.SendWhisper(ClientSocket, "Player does not exist, please make sure you typed the name correctly. Input: {0}.", SplitCommand[1]);
                    }
                    else
                    {
                        // Connections without a loaded Character are filtered out first, so sID is
                        // never read through a null character. A player counts as online when a
                        // remaining connection's name matches, ignoring case.
                        var CheckOnline = Program.ManagerLoggedIn.Where(Character => Character.Character != null).Where(sID => sID.Character.sID.ToLower() == SplitCommand[1].ToLower()).FirstOrDefault();
                        if (CheckOnline == null)
                        {
                            Echo.SendWhisper(ClientSocket, "{0} is currently offline.", SplitCommand[1]);
                        }
                        else
                        {
                            // The online reply uses the stored name's capitalisation, while the
                            // offline reply above echoes the typed input.
                            Echo.SendWhisper(ClientSocket, "{0} is currently online.", CheckOnline.Character.sID);
                        }
                    }
                }
            }
            else if (SplitCommand[0].ToLower() == "&respawntime")
            {
                if (SplitCommand.Length == 1)
                {
                    Echo.SendWhisper(ClientSocket, "Please specify one of the following bosses:");
                    // With no argument, lists each entry of Program.BossRespawns by the CheckName
                    // that the lookup below matches against.
                    foreach (RespawnTimer RespawnTimer in Program.BossRespawns)
                    {
                        Echo.SendWhisper(ClientSocket, "&RespawnTime {0}.", RespawnTimer.CheckName);
                    }
                }
                else
                {
                    // Matches the typed name against CheckName, ignoring case, but the replies use
                    // BossName.
                    var CheckBoss = Program.BossRespawns.Where(CheckName => CheckName.CheckName.ToLower() == SplitCommand[1].ToLower()).FirstOrDefault();
                    if (CheckBoss == null)
                    {
                        Echo.SendWhisper(ClientSocket, "World boss not found. Input: {0}.", SplitCommand[1]);
                    }
                    else
                    {
                        // A respawn date at or before the local time now is reported as the boss
                        // being alive. A future date is reported with the remaining-time text from
                        // RespawnTime.
                        if (CheckBoss.RespawnDate <= DateTime.Now)
                        {
                            Echo.SendWhisper(ClientSocket, "{0} is still alive.", CheckBoss.BossName);
                        }
                        else
                        {
                            Echo.SendWhisper(ClientSocket, "{0} will respawn in: {1}", CheckBoss.BossName, CheckBoss.RespawnTime());
                        }
                    }
                }
            }
            else if (SplitCommand[0].ToLower() == "&requirehelp")
            {
                // Staff are logged-in connections that have a character whose nAdminLevel is at
                // least Connection_AdminLevel. The config value is converted again for each
                // candidate inside the filter.
                var CheckCharacters = Program.ManagerLoggedIn.Where(Character => Character.Character != null).Where(nAdminLevel => nAdminLevel.Character.nAdminLevel >= Convert.ToInt32(Program.ConfigValues["Connection_AdminLevel"])).ToList();
                if (CheckCharacters == null || CheckCharacters.Count == 0)
                {
                    Echo.SendWhisper(ClientSocket, $"Sorry but i could not find any staff online.");
                }
                else
                {
                    // Random.Next(0, Count) returns an index from 0 to Count − 1. With three staff
                    // online it returns 0, 1 or 2, so exactly one staff member is chosen and
                    // whispered, and the caller is told that staff member's name.
                    Random Rand = new Random();
                    ManagerClient Staff = CheckCharacters[Rand.Next(0, CheckCharacters.Count)];
                    Echo.SendWhisper(ClientSocket, "{0} is currently active, i will message them for you.", Staff.Character.sID);
                    Echo.SendWhisper(Staff, "{0} requires your help, please message them.", ClientSocket.Character.sID);
                }
            }
            else if (SplitCommand[0].ToLower() == "&unstuck")
            {
                // Same five-second blocking countdown as &expclear. The only differences are the
                // final message and the table that receives the row.
                Echo.SendWhisper(ClientSocket, "You will be disconnected in 5 seconds.");
                Thread.Sleep(1000);
                Echo.SendWhisper(ClientSocket, "You will be disconnected in 4 seconds.");
                Thread.Sleep(1000);
                Echo.SendWhisper(ClientSocket, "You will be disconnected in 3 seconds.");
                Thread.Sleep(1000);
                Echo.SendWhisper(ClientSocket, "You will be disconnected in 2 seconds.");
                Thread.Sleep(1000);
                Echo.SendWhisper(ClientSocket, "You will be disconnected in 1 seconds");
                Thread.Sleep(1000);
                Echo.SendWhisper(ClientSocket, $"You will be disconnected to fix your location.");
                // The LocationUpdate row for the character is committed before Disconnect, so it
                // is already stored when the session ends.
                LocationUpdate LocationLogIn = new LocationUpdate();
                LocationLogIn.nCharNo = ClientSocket.Character.nCharNo;
                Program.GameFilterData.LocationUpdates.Add(LocationLogIn);
                Program.GameFilterData.SaveChanges();
                ClientSocket.Disconnect();
            }
            else if (SplitCommand[0].ToLower() == "&jail" && ClientSocket.Character.nAdminLevel >= 10)
            {
                // Staff commands from here on are entered only when the caller meets the level in
                // their else-if test, 10 for jail. A caller below that level falls through to the
                // final else, and the text is forwarded to the server like any unmatched line.
                if (SplitCommand.Length == 1)
                {
                    Echo.SendWhisper(ClientSocket, $"Please enter a player to be jailed. Useage: &Jail >>Player Name<< >>Time (Hours)<<.");
                }
                else if (SplitCommand[1].Length > 31 || !Injection.IsOnlyLetterOrDigit(SplitCommand[1]))
                {
                    Echo.SendWhisper(ClientSocket, $"No injection thanks. ~Belrarex.");
                }
                else if (SplitCommand.Length == 3 && !Injection.IsInt32(SplitCommand[2]))
                {
                    Echo.SendWhisper(ClientSocket, "Please enter a valid time. Input: {0}.", SplitCommand[2]);
                }
                else if (SplitCommand.Length == 3 && Convert.ToInt32(SplitCommand[2]) > 72)
                {
                    Echo.SendWhisper(ClientSocket, "You cannot jail for more then 72 hours. You tried to jail for {0} hours.", SplitCommand[2]);
                }
                else
                {
                    Int32 JailTime = 6;
                    if (SplitCommand.Length == 3)
                    {
                        JailTime = Convert.ToInt32(SplitCommand[2]);
                    }
                    var JailCharacter = Program.CharacterData.tCharacters.AsEnumerable().Where(sID => sID.sID.ToLower() == SplitCommand[1].ToLower()).FirstOrDefault();
                    if (JailCharacter == null)
                    {
                        Echo.SendWhisper(ClientSocket, "Player does not exist, please make sure you typed the name correctly. Input: {0}.", SplitCommand[1]);
                    }
                    else
                    {
                        // Any existing Jail row for the character blocks a new one, so a character
                        // has at most one row through this path.
                        var PlayerJail = Program.GameFilterData.Jails.Where(nCharNo => nCharNo.nCharNo == JailCharacter.nCharNo).FirstOrDefault();
                        if (PlayerJail != null)
                        {
                            Echo.SendWhisper(ClientSocket, $"Player is already jailed.");
                        }
                        else
                        {
                            PlayerJail = new Jail();
                            PlayerJail.nCharNo = JailCharacter.nCharNo;
                            // OutTime holds the release time, computed from local DateTime.Now.
                            // Jailing at 10:00 for 6 hours stores 16:00 the same day.
                            PlayerJail.OutTime = DateTime.Now.AddHours(JailTime);
                            Program.GameFilterData.Jails.Add(PlayerJail);
                            Program.GameFilterData.SaveChanges();
                            Echo.SendWhisper(ClientSocket, "Player will be jailed next time they join the game. Time: {0} hours.", JailTime);
                            // The row is saved before the online check. If the target is online,
                            // they are whispered the length and disconnected, so their next join,
                            // which the staff reply refers to, happens after the row exists.
                            var JailedClient = Program.ManagerLoggedIn.Where(Character => Character.Character != null).Where(nCharNo => nCharNo.Character.nCharNo == JailCharacter.nCharNo).FirstOrDefault();
                            if (JailedClient != null)
                            {
                                Echo.SendWhisper(JailedClient, "You have been jailed for {0} hours.", JailTime);
                                JailedClient.Disconnect();
                            }
                        }
                    }
                }
            }
            else if (SplitCommand[0].ToLower() == "&kickout" && ClientSocket.Character.nAdminLevel >= 10)
            {
                if (SplitCommand.Length == 1)
                {
                    Echo.SendWhisper(ClientSocket, $"Please enter a player to be kicked. Useage: &KickOut >>Player Name<<.");
                }
                else if (SplitCommand[1].Length > 31 || !Injection.IsOnlyLetterOrDigit(SplitCommand[1]))
                {
                    Echo.SendWhisper(ClientSocket, $"No injection thanks. ~Belrarex.");
                }
                else
                {
                    // Kicking matches only live connections with a loaded character, ignoring
                    // case. There is no database lookup, so an unknown name and an offline name
                    // both get the "not online" reply.
                    var KickedClient = Program.ManagerLoggedIn.Where(Character => Character.Character != null).Where(sID => sID.Character.sID.ToLower() == SplitCommand[1].ToLower()).FirstOrDefault();
                    if (KickedClient == null)
                    {
                        Echo.SendWhisper(ClientSocket, "Player is not online. Input: {0}", SplitCommand[1]);
                    }
                    else
                    {
                        // Both sides are whispered before Disconnect is called on the target.
                        Echo.SendWhisper(ClientSocket, $"Player has been kicked from the server.");
                        Echo.SendWhisper(KickedClient, $"You have been kicked from the server.");
                        KickedClient.Disconnect();
                    }
                }
            }
            else if (SplitCommand[0].ToLower() == "&mute" && ClientSocket.Character.nAdminLevel >= 50)
            {
                // Requires admin level 50. The muted name must exist in tCharacters, but the
                // target does not need to be online.
                if (SplitCommand.Length == 1)
                {
                    Echo.SendWhisper(ClientSocket, $"Please enter a player to mute. Useage: &Mute >>Player Name<<.");
                }
                else if (SplitCommand[1].Length > 31 || !Injection.IsOnlyLetterOrDigit(SplitCommand[1]))
                {
                    Echo.SendWhisper(ClientSocket, $"No injection thanks. ~Belrarex.");
                }
                else
                {
                    var MuteCharacter = Program.CharacterData.tCharacters.AsEnumerable().Where(sID => sID.sID.ToLower() == SplitCommand[1].ToLower()).FirstOrDefault();
                    if (MuteCharacter == null)
                    {
                        Echo.SendWhisper(ClientSocket, "Player does not exist, please make sure you typed the name correctly. Input: {0}.", SplitCommand[1]);
                    }
                    else
                    {
                        // A mute is only the presence of a Muted row for the character number. No
                        // duration is stored, so it lasts until &unmute deletes the row.
                        var CharacterMuted = Program.GameFilterData.Muteds.Where(nCharNo => nCharNo.nCharNo == MuteCharacter.nCharNo).FirstOrDefault();
                        if (CharacterMuted != null)
                        {
                            Echo.SendWhisper(ClientSocket, "{0} is already muted.", MuteCharacter.sID);
                        }
                        else
                        {
                            CharacterMuted = new Muted();
                            CharacterMuted.nCharNo = MuteCharacter.nCharNo;
                            Program.GameFilterData.Muteds.Add(CharacterMuted);
                            Program.GameFilterData.SaveChanges();
                            Echo.SendWhisper(ClientSocket, "{0} has been muted.", MuteCharacter.sID);
                            // An online target is whispered about the mute and stays connected,
                            // unlike with jail.
                            var MutedClient = Program.ManagerLoggedIn.Where(Character => Character.Character != null).Where( nCharNo => nCharNo.Character.nCharNo == MuteCharacter.nCharNo).FirstOrDefault();
                            if (MutedClient != null)
                            {
                                Echo.SendWhisper(MutedClient, $"You have been muted.");
                            }
                        }
                    }
                }
            }
            else if (SplitCommand[0].ToLower() == "&unjail" && ClientSocket.Character.nAdminLevel >= 10)
            {
                if (SplitCommand.Length == 1)
                {
                    // Unjail checks the same name guard and character lookup as jail, and needs
                    // admin level 10.
                    Echo.SendWhisper(ClientSocket, $"Please enter a player to be jailed. Useage: &UnJail >>Player Name<<.");
                }
                else if (SplitCommand[1].Length > 31 || !Injection.IsOnlyLetterOrDigit(SplitCommand[1]))
                {
                    Echo.SendWhisper(ClientSocket, $"No injection thanks. ~Belrarex.");
                }
                else
                {
                    var JailCharacter = Program.CharacterData.tCharacters.AsEnumerable().Where(sID => sID.sID.ToLower() == SplitCommand[1].ToLower()).FirstOrDefault();
                    if (JailCharacter == null)
                    {
                        Echo.SendWhisper(ClientSocket, "Player does not exist, please make sure you typed the name correctly. Input: {0}.", SplitCommand[1]);
                    }
                    else
                    {
                        // Without an existing Jail row there is nothing to change, and the branch
                        // replies without writing.
                        Jail PlayerJail = Program.GameFilterData.Jails.Where(nCharNo => nCharNo.nCharNo == JailCharacter.nCharNo).FirstOrDefault();
                        if (PlayerJail == null)
                        {
                            Echo.SendWhisper(ClientSocket, $"Player is not jailed.");
                        }
                        else
                        {
                            PlayerJail = Program.GameFilterData.Jails.Where(nCharNo => nCharNo.nCharNo == PlayerJail.nCharNo).FirstOrDefault();
                            // Unjail keeps the Jail row and sets OutTime to the current local time
                            // rather than deleting the row, so the stored release time is already
                            // reached.
                            PlayerJail.OutTime = DateTime.Now;
                            Program.GameFilterData.SaveChanges();
                            Echo.SendWhisper(ClientSocket, $"Player will be taken out of jail next time they login.");
                            // An online target is whispered and disconnected, so their next login
                            // sees the updated OutTime.
                            var JailedClient = Program.ManagerLoggedIn.Where(Character => Character.Character != null).Where(nCharNo => nCharNo.Character.nCharNo == JailCharacter.nCharNo).FirstOrDefault();
                            if (JailedClient != null)
                            {
                                Echo.SendWhisper(JailedClient, $"You have been unjailed.");
                                JailedClient.Disconnect();
                            }
                        }
                    }
                }
            }
            else if (SplitCommand[0].ToLower() == "&unmute" && ClientSocket.Character.nAdminLevel >= 50)
            {
                // Unmute requires admin level 50, the same level as mute.
                if (SplitCommand.Length == 1)
                {
                    Echo.SendWhisper(ClientSocket, $"Please enter a player to mute. Useage: &Mute >>Player Name<<.");
                }
                else if (SplitCommand[1].Length > 31 || !Injection.IsOnlyLetterOrDigit(SplitCommand[1]))
                {
                    Echo.SendWhisper(ClientSocket, $"No injection thanks. ~Belrarex.");
                }
                else
                {
                    var MuteCharacter = Program.CharacterData.tCharacters.AsEnumerable().Where(sID => sID.sID.ToLower() == SplitCommand[1].ToLower()).FirstOrDefault();
                    if (MuteCharacter == null)
                    {
                        Echo.SendWhisper(ClientSocket, "Player does not exist, please make sure you typed the name correctly. Input: {0}.", SplitCommand[1]);
                    }
                    else
                    {
                        var CharacterMuted = Program.GameFilterData.Muteds.Where(nCharNo => nCharNo.nCharNo == MuteCharacter.nCharNo).FirstOrDefault();
                        if (CharacterMuted == null)
                        {
                            Echo.SendWhisper(ClientSocket, "{0} is not muted.", MuteCharacter.sID);
                        }
                        else
                        {
                            // The row is looked up again by character number and deleted outright.
                            // This is unlike unjail, which keeps its row.
                            CharacterMuted = Program.GameFilterData.Muteds.Where(nCharNo => nCharNo.nCharNo == CharacterMuted.nCharNo).FirstOrDefault();
                            Program.GameFilterData.Muteds.Remove(CharacterMuted);
                            Program.GameFilterData.SaveChanges();
                            Echo.SendWhisper(ClientSocket, "{0} has been unmuted.", MuteCharacter.sID);
                            // An online target is told they were unmuted; the connection is not
                            // dropped.
                            var MutedClient = Program.ManagerLoggedIn.Where(Character => Character.Character != null).Where(nCharNo => nCharNo.Character.nCharNo == MuteCharacter.nCharNo).FirstOrDefault();
                            if (MutedClient != null)
                            {
                                Echo.SendWhisper(MutedClient, $"You have been unmuted.");
                            }
                        }
                    }
                }
            }
            else if (SplitCommand[0].ToLower() == "&worldmessage" && ClientSocket.Character.nAdminLevel >= 10)
            {
                // Requires admin level 10. One token means no message text was given.
                if (SplitCommand.Length == 1)
                {
                    Echo.SendWhisper(ClientSocket, $"Please enter a world message to send. Useage: &WorldMessage >>Message<<.");
                }
                else if (Injection.ContainsInvalidSymbol(Command.Substring(14, Command.Length - 14), out Char CharSymbol))
                {
                    Echo.SendWhisper(ClientSocket, "The roar you tried to send had a invalid symbol in. Invalid Symbol: {0}.", CharSymbol);
                    return;
                }
                else
                {
                    // The same substring that passed the symbol check is sent as the world
                    // message.
                    Echo.SendWorldMessage(true, Command.Substring(14, Command.Length - 14));
                }
            }
            else
            {
                // Anything not matched above is sent on as the original ClientPacket through
                // ClientSocket.Server.SendPacket. This includes staff commands from callers below
                // their level.
                ClientSocket.Server.SendPacket(ClientPacket);
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the value with MD5 and writes the 16-byte digest as 32
        /// lowercase hex characters, two per byte. The "x2" format turns a byte of 10 into "0a" and
        /// 255 into "ff", so every byte keeps its leading zero and the output length is fixed.
        /// </summary>
        private static String GetMD5Hash(String Value)
        {
            MD5 md5Hash = MD5.Create();
            Byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(Value));
            StringBuilder sBuilder = new StringBuilder();
            for (Int32 index = 0; index < data.Length; index++)
            {
                sBuilder.Append(data[index].ToString("x2"));
            }
            return sBuilder.ToString();
        }

        /// <summary>
        /// Converts an item's nStorage value to a display label by comparing it with eEquipmentSlot
        /// members cast to Int32. Weapon, skin and ring slots come in numbered pairs. Any value
        /// without a case returns "Unknown", which the equipment listing uses as its signal to skip
        /// the item.
        /// </summary>
        private static String GetSlot(Int32 nStorage)
        {
            switch (nStorage)
            {
                case (Int32)eEquipmentSlot.Helmet:
                    return "Helmet";
                case (Int32)eEquipmentSlot.Necklace:
                    return "Necklace";
                case (Int32)eEquipmentSlot.Armor:
                    return "Armor";
                case (Int32)eEquipmentSlot.Weapon1:
                    return "Weapon Slot #1";
                case (Int32)eEquipmentSlot.Skin1:
                    return "Skin Slot #1";
                case (Int32)eEquipmentSlot.Weapon2:
                    return "Weapon Slot #2";
                case (Int32)eEquipmentSlot.Skin2:
                    return "Skin Slot #2";
                case (Int32)eEquipmentSlot.Ring1:
                    return "Ring Slot #1";
                case (Int32)eEquipmentSlot.Ring2:
                    return "Ring Slot #2";
                case (Int32)eEquipmentSlot.Badge:
                    return "Badge";
                case (Int32)eEquipmentSlot.Pants:
                    return "Pants";
                case (Int32)eEquipmentSlot.Boots:
                    return "Boots";
                case (Int32)eEquipmentSlot.Earring:
                    return "Earring";
                case (Int32)eEquipmentSlot.Aura:
                    return "Aura";
                case (Int32)eEquipmentSlot.Pet:
                    return "Pet";
                default:
                    return "Unknown";
            }
        }
    }
}
