/*
 * Byte code for the single login server message kind named here.
 */
namespace Filter.Handlers.Login
{
    enum Login2TypeServer : byte
    {
        SetXor = 0x07
    }
}
