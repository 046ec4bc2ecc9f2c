/*
 * Byte codes naming four message kinds in the IRC handler namespace.
 */
namespace Filter.Handlers.IRC
{
    enum IRC1TypeServer : byte
    {
        Ping = 0,
        Pong = 1,
        SetXor = 2,
        CheckString = 3
    }
}
