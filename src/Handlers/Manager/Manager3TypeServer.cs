/*
 * Server message code written in decimal, unlike its hex siblings.
 */
namespace Filter.Handlers.Manager
{
    enum Manager3TypeServer : byte
    {
        Transfer = 15
    }
}
