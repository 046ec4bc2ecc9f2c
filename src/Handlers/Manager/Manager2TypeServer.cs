/*
 * Byte codes naming two server message kinds in the manager handler namespace.
 */
namespace Filter.Handlers.Manager
{
    enum Manager2TypeServer : byte
    {
        Ping = 0x04,
        SetXor = 0x07
    }
}
