using System.Windows.Forms;
using wyDay.TurboActivate;

namespace BELDAVIO
{
    /// <summary>
    /// Wraps the licence library and decides whether the command may run.
    /// </summary>
    public class LimeLM
    {
        #region private data member
        private readonly TurboActivate ta;
        private bool isGenuine;
        private const uint DaysBetweenChecks = 0, GracePeriodLength = 0;
        private readonly TA_Flags trialFlags = TA_Flags.TA_SYSTEM | TA_Flags.TA_VERIFIED_TRIAL;
        #endregion public constructor
        public LimeLM()
        {
            ta = new TurboActivate("YOUR_TURBOACTIVATE_VERSION_GUID");
        }

        /// <summary>
        /// Starts or continues the verified system-wide trial. Returns true only when days remain.
        /// An expired trial leaves daysRemaining at 0, so the result is false. Other library errors
        /// show a message and return false.
        /// </summary>
        private bool ShowTrial(bool show)
        {
            if (show)
            {
                uint daysRemaining = 0;

                try
                {
                    ta.UseTrial(trialFlags);
                    daysRemaining = ta.TrialDaysRemaining(trialFlags);
                }
                catch (TrialExpiredException) // we'll expect this if the trial has expired
                {
                }
                catch (TurboActivateException ex)
                {
                    MessageBox.Show("Failed to start the trial: " + ex.Message);
                    return false;
                }
                

                /* if it's a trial, show the number of days remaining */
                if (daysRemaining==0)
                {
                    MessageBox.Show("Your trial expires in " + daysRemaining + " days.");
                    return false;
                }
                else
                {
                    MessageBox.Show("Your trial expires in " + daysRemaining + " days.");
                    return true;
                }
            }
            else
                return true;
        }
        /// <summary>
        /// An activated and genuine copy returns true. An internet error counts as genuine, so an
        /// activated machine can run while offline. An activated copy that is not genuine returns
        /// false. A copy that is not activated is decided by the trial.
        /// </summary>
        public bool SoftwareCanBeUsed()
        {
            try
            {
                IsGenuineResult igr = ta.IsGenuine(DaysBetweenChecks, GracePeriodLength, true);
                // This result matters only when the product is activated; otherwise the trial
                // branch below decides.
                isGenuine = igr == IsGenuineResult.Genuine || igr == IsGenuineResult.GenuineFeaturesChanged || igr == IsGenuineResult.InternetError;

                /* if the product has been activated but is no longer genuine, explain that to the user + exit */
                if (!isGenuine && ta.IsActivated())
                {
                    MessageBox.Show("You are not activated. Please, use license manager to activate or contact us. support@vendor.example");
                    return false;
                }
            }
            catch (TurboActivateException ex)
            {
                    MessageBox.Show("Failed to check if activated: " + ex.Message);
                return false;
            }
            // Reached when the product is not activated, or when it is activated and counted as
            // genuine.
            if (!ta.IsActivated())
            {

                bool canRunTProgram = ShowTrial(true);
                if (canRunTProgram)
                    return true;
                else
                    return false;
            }
            else
                return true;
            
        }
    }
}
