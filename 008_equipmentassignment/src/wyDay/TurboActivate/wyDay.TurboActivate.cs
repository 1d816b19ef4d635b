/*
 * Exception types for the licensing library; each fixed-message type derives from
 * TurboActivateException, so catching the base type, as SoftwareCanBeUsed does, also catches them.
 */
using System;

namespace wyDay.TurboActivate
{
    public class TurboActivateException : System.Exception
    {
        /// <summary>
        /// The message goes to System.Exception; each subclass supplies fixed text.
        /// </summary>
        public TurboActivateException(string message) : base(message) {}
    }

    public class NotActivatedException : TurboActivateException
    {
        public NotActivatedException() : base("The product needs to be activated.") {}
    }

    public class PkeyRevokedException : TurboActivateException
    {
        public PkeyRevokedException() : base("The product key has been revoked.") {}
    }

    public class AccountCanceledException : TurboActivateException
    {
        public AccountCanceledException() : base("Can't activate because the LimeLM account is cancelled.") { }
    }

    public class TrialExtUsedException : TurboActivateException
    {
        public TrialExtUsedException() : base("The trial extension has already been used.") { }
    }

    public class TrialExtExpiredException : TurboActivateException
    {
        public TrialExtExpiredException() : base("The trial extension has expired.") { }
    }
}
