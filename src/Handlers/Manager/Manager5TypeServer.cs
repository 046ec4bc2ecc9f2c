/*
 * Byte code for the one server message kind named here.
 */
namespace Filter.Handlers.Manager
{
    enum Manager5TypeServer : byte
    {
        CharacterTaken = 0x04
    }
}
