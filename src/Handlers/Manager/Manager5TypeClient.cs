/*
 * Byte code for the one client message kind named here.
 */
namespace Filter.Handlers.Manager
{
    enum Manager5TypeClient : byte
    {
        CharacterCreate = 0x01
    }
}
