/*
 * Server packet type codes that Echo passes to Packet when sending whispers and world messages.
 */
namespace Filter.Handlers.Manager
{
    enum Manager8TypeServer : byte
    {
        WhisperMessage = 0x0D,
        WorldMessage = 0x11
    }
}
