/*
 * Byte code for the one client message kind named here.
 */
namespace Filter.Handlers.Manager
{
    enum Manager4TypeClient : byte
    {
        SelectCharacter = 0x01
    }
}
