/*
 * Byte code for the one client message kind named here.
 */
namespace Filter.Handlers.Manager
{
    enum Manager29TypeClient : byte
    {
        GuildMessage = 0x73,
    }
}
