/*
 * Flag values for a date check; one bit is defined.
 */
using System;

namespace wyDay.TurboActivate
{
    [Flags]
    public enum TA_DateCheckFlags : uint
    {
        TA_HAS_NOT_EXPIRED = 1
    }
}
