/*
 * Server packet type code, passed to the Packet constructor when broadcasting a roar.
 */
namespace Filter.Handlers.Manager
{
    enum Manager25TypeServer : byte
    {
        Roar = 0x02
    }
}
