/*
 * Byte codes naming two client chat message kinds in the manager namespace.
 */
namespace Filter.Handlers.Manager
{
    enum Manager8TypeClient : byte
    {
        WhisperMessage = 0x0C,
        PartyMessage = 0x14
    }
}
