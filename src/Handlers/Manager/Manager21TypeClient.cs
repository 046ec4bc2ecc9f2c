/*
 * Byte code for the one client message kind named here.
 */
namespace Filter.Handlers.Manager
{
    enum Manager21TypeClient : byte
    {
        RemoveFriend = 0x05,
    }
}
