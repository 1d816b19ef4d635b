/*
 * Decides whether the plug-in may run by asking the TurboActivate library for the licence state.
 * SoftwareCanBeUsed runs the genuine check first and refuses an activated copy that fails it. A
 * copy that is not activated falls through to ShowTrial, which starts a verified system trial and
 * accepts it only while days remain. Errors from the library are shown in a message box and end in
 * refusal.
 */
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using wyDay.TurboActivate;

namespace BELDAVIO
{
    public class LimeLM
    {
        private readonly TurboActivate ta;
        private bool isGenuine = false;

        private const uint DaysBetweenChecks = 0;
        private const uint GracePeriodLength = 0;

        /// <summary>
        /// The same flags go to UseTrial and TrialDaysRemaining, so the trial is started and
        /// counted in one scope.
        /// </summary>
        private readonly TA_Flags trialFlags = TA_Flags.TA_SYSTEM | TA_Flags.TA_VERIFIED_TRIAL;

        public LimeLM()
        {
            ta = new TurboActivate("YOUR_TURBOACTIVATE_VERSION_GUID");
        }

        private bool ShowTrial(bool show)
        {
            if (show)
            {
                uint daysLeft = 0;

                // start the trial
                try
                {
                    ta.UseTrial(trialFlags);

                    // if we reach here then a trial of "TrialLength" is now active
                    daysLeft = ta.TrialDaysRemaining(trialFlags);
                }
                catch (TrialExpiredException)
                {
                }
                catch (TurboActivateException exc)
                {
                    MessageBox.Show("Failed to start the trial: " + exc.Message);

                    return false;
                }

                // This branch is reached with zero days when UseTrial throws
                // TrialExpiredException, because the empty catch leaves daysLeft at its initial 0.
                // The user then sees a message and the trial is refused.
                if (daysLeft == 0)
                {
                    MessageBox.Show("Your trial expires in " + daysLeft + " days.");

                    return false;
                }
            }

            return true;
        }

        public bool SoftwareCanBeUsed()
        {
            try
            {
                IsGenuineResult condition = ta.IsGenuine(DaysBetweenChecks, GracePeriodLength, true, false);
                // Changed features and a network failure during the check both count as genuine.
                // Any other result leaves isGenuine false.
                isGenuine = condition == IsGenuineResult.Genuine || condition == IsGenuineResult.GenuineFeaturesChanged || condition == IsGenuineResult.InternetError;
                if (!isGenuine)
                {
                    if (ta.IsActivated())
                    {
                        MessageBox.Show("You are not activated. Please, use license manager to activate or contact us. support@vendor.example");
                        return false;
                    }
                }
            }
            catch (TurboActivateException exc)
            {
                MessageBox.Show("Failed to check if activated: " + exc.Message);

                return false;
            }

            // if it's not activated, then start a trial
            // if the IsGenuie check fails, then start a trial
            if (!ta.IsActivated())
            {
                // Only a copy that is not activated reaches the trial path. An activated copy that
                // is not genuine has already returned false above.
                var result = ShowTrial(true);
                if (result)
                    return true;
                return false;
            }
            return true;
        }
    }
}
