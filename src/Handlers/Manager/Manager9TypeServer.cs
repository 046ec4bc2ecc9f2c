/*
 * Byte code for the one server message kind named here.
 */
namespace Filter.Handlers.Manager
{
    enum Manager9TypeServer : byte
    {
        BossDeath = 0x59
    }
}
