/*
 * Declares trial status codes and the delegate signature for trial callbacks, which receive a
 * StatusArgs.
 */
namespace wyDay.TurboActivate
{
    public enum TA_TrialStatus : uint
    {
        TA_CB_EXPIRED = 0,
        TA_CB_EXPIRED_FRAUD = 1,
    }

    public delegate void TrialCallbackHandler(object sender, StatusArgs e);
}
