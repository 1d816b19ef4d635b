/*
 * Defines the licensing-activation error types. Each subclass passes a fixed message to
 * TurboActivateException, so a caller can catch the base type for any of these failures or a
 * subclass for one specific case.
 */
using System;

namespace wyDay.TurboActivate
{
    public class AccountCanceledException : TurboActivateException
    {
        public AccountCanceledException() : base("Can't activate because the LimeLM account is cancelled.")
        {
        }
    }

    public class PkeyRevokedException : TurboActivateException
    {
        public PkeyRevokedException() : base("The product key has been revoked.")
        {
        }
    }

    public class NotActivatedException : TurboActivateException
    {
        public NotActivatedException() : base("The product needs to be activated.")
        {
        }
    }

    public class TrialExtUsedException : TurboActivateException
    {
        public TrialExtUsedException() : base("The trial extension has already been used.")
        {
        }
    }

    public class TrialExtExpiredException : TurboActivateException
    {
        public TrialExtExpiredException() : base("The trial extension has expired.")
        {
        }
    }

    /// <summary>
    /// Carries only a message, with no inner exception or extra fields.
    /// </summary>
    public class TurboActivateException : Exception
    {
        public TurboActivateException(string message) : base(message)
        {
        }
    }
}
