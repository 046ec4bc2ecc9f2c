/*
 * Byte codes naming two client message kinds in the manager handler namespace.
 */
namespace Filter.Handlers.Manager
{
    enum Manager38TypeClient : byte
    {
        AcademyWarp = 0X1F,
        AcademyMessage = 0x68
    }
}
