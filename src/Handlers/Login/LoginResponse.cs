/*
 * Eight byte-valued login response codes, named by position only, with no further meaning given.
 */
namespace Filter.Handlers.Login
{
    enum LoginResponse : byte
    {
        Response01 = 0x43,
        Response02 = 0x44,
        Response03 = 0x45,
        Response04 = 0x47,
        Response05 = 0x48,
        Response06 = 0x49,
        Response07 = 0x4A,
        Response08 = 0x4B
    }
}
