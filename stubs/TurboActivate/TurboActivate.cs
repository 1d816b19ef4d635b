// Stand-in for the wyDay TurboActivate licence library (its native activation service can't be had
// here). It answers as a licence server that refuses: never genuine, never activated, and no trial
// left, so every command behind LimeLM stops at the licence check, as on an unlicensed machine.
using System;

namespace wyDay.TurboActivate
{
    public class TurboActivate
    {
        public TurboActivate(string vGUID) { }

        public bool IsActivated() => false;
        public IsGenuineResult IsGenuine(uint daysBetweenChecks, uint graceDaysOnInetErr, bool skipOffline) => IsGenuineResult.NotGenuine;
        public void UseTrial(TA_Flags flags) => throw new TrialExpiredException();
        public uint TrialDaysRemaining(TA_Flags useTrialFlags) => 0;
    }

    public class TrialExpiredException : TurboActivateException
    {
        public TrialExpiredException() : base("The trial has expired.") { }
    }

    /// <summary>Named by the project's TrialCallbackHandler, which nothing raises here.</summary>
    public class StatusArgs : EventArgs { }
}
