/*
 * Byte codes naming three client message kinds in the login handler namespace.
 */
using System;

namespace Filter.Handlers.Login
{
    enum Login3TypeClient : byte
    {
        Version = 0x01,
        WorldSelect = 0x0B,
        Token = 0x20
    }
}
