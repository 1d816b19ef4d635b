/*
 * Bit flags meant to be combined with bitwise OR; the value 8 is not defined here.
 */
using System;

namespace wyDay.TurboActivate
{
    [Flags]
    public enum TA_Flags : uint
    {
        TA_SYSTEM = 1,
        TA_USER = 2,
        TA_DISALLOW_VM = 4,
        TA_UNVERIFIED_TRIAL = 16,
        TA_VERIFIED_TRIAL = 32
    }
}
