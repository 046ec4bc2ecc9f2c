/*
 * Byte codes naming two server message kinds in the login handler namespace.
 */
namespace Filter.Handlers.Login
{
    enum Login3TypeServer : byte
    {
        LoginError = 0x09,
        Transfer = 0x0C
    }
}
