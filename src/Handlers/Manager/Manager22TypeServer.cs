/*
 * Byte code for the one server message kind named here.
 */
namespace Filter.Handlers.Manager
{
    enum Manager22TypeServer : byte
    {
        KingdomQuestList = 0x1D
    }
}
