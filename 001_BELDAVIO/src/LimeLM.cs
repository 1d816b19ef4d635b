using System.Windows.Forms;
using wyDay.TurboActivate;

namespace BELDAVIO
{
    public class LimeLM
    {
        readonly TurboActivate ta;
        bool isGenuine;

        /// <summary>
        /// Both zeros are passed straight to IsGenuine as the grace period and the interval between
        /// checks.
        /// </summary>
        const uint DaysBetweenChecks = 0;
        const uint GracePeriodLength = 0;
        readonly TA_Flags trialFlags = TA_Flags.TA_SYSTEM | TA_Flags.TA_VERIFIED_TRIAL;

        public LimeLM()
        {
            ta = new TurboActivate("YOUR_TURBOACTIVATE_VERSION_GUID", null);
        }

        /// <summary>
        /// Returns false when the trial cannot be started or no days remain, including when it has
        /// expired.
        /// </summary>
        bool ShowTrial(bool show)
        {

            //start the trial and get the trialStatus

            if (show)
            {
                uint trialStatus = 0;

                try
                {
                    ta.UseTrial(trialFlags, null); //activate the trial

                    trialStatus = ta.TrialDaysRemaining(trialFlags);

                }
                catch (TrialExpiredException)
                {
                    // The trial has expired. TrialDaysRemaining() returns 0
                }
                catch (TurboActivateException ex)
                {
                    MessageBox.Show("Failed to start the trial: " + ex.Message);

                    return false;
                }

                if (trialStatus == 0)
                {
                    MessageBox.Show("Your trial expires in " + trialStatus + " days.");

                    return false;
                }
            }

            return true;
        }

        

        public bool SoftwareCanBeUsed()
        {

            //check if it's legit
            try
            {
                IsGenuineResult result = ta.IsGenuine(GracePeriodLength, DaysBetweenChecks, true, false);

                // An InternetError counts as genuine, so a failed online check does not on its own
                // stop the software from being used.
                isGenuine = result == IsGenuineResult.InternetError
                    || result == IsGenuineResult.Genuine
                    || result == IsGenuineResult.GenuineFeaturesChanged;
                

                //Lizenz ungültig
                if (isGenuine == false)
                {
                    //just because the product is not genuine doesn't mean the product is activated.
                    //If the product is activated, tell the user their license is invalid.
                    //Otherwise, prompt the user to purchase or activate.

                    if (ta.IsActivated())
                    {
                        MessageBox.Show("You are not activated. Please, use license manager to activate or contact us. support@vendor.example");
                        return false;
                    }
                }
            }
            catch (TurboActivateException ex)
            {

                MessageBox.Show("Failed to check if activated: " + ex.Message);

                return false;
            }

            //make sure they have an active trial or full version
            if (!ta.IsActivated())
            {                
                bool showTrial = ShowTrial(true);
                if (showTrial == true) 
                    return true;
                else 
                    return false;
            }
            else
            return true;
        }
    }
}
