using System;
using System.Security;

namespace wyDay.TurboActivate
{
    /// <summary>
    /// The product key has been revoked
    /// </summary>
    public class PkeyRevokedException : TurboActivateException
    {
        /// <summary>
        /// The product key has been revoked
        /// </summary>
        public PkeyRevokedException(): base("The product key has been revoked."){}
    }

    /// <summary>
    /// The product needs to be activated.
    /// </summary>
    public class NotActivatedException: TurboActivateException
    {
        /// <summary>
        /// The product needs to be activated.
        /// </summary>
        public NotActivatedException() : base("The product needs to be activated.") { }
    }


    /// <summary>
    /// The trial extension has already been used
    /// </summary>
    public class TrialExtUsedException : TurboActivateException
    {
        /// <summary>
        /// The trial extension has already been used
        /// </summary>
        public TrialExtUsedException() : base("The trial extension has already been used.") { }
    }

    /// <summary>
    /// The trial extension has expired
    /// </summary>
    public class TrialExtExpiredException : TurboActivateException
    {
        /// <summary>
        /// The trial extension has expired
        /// </summary>
        public TrialExtExpiredException(): base("The trial extension has expired."){}
    }

    /// <summary>
    /// Can't activate because the LimeLM account is cancelled
    /// </summary>
    public class AccountCanceledException : TurboActivateException
    {
        /// <summary>
        /// Can't activate because the LimeLM account is cancelled
        /// </summary>
        public AccountCanceledException() : base("Can't activate because the LimeLM account is cancelled.") { }
    }

    /// <summary>
    /// TurboActivate exception
    /// </summary>
    public class TurboActivateException : Exception
    {
        /// <summary>
        /// TurboActivate exception
        /// </summary>
        public TurboActivateException(string message) : base(message) { }
    }
}
