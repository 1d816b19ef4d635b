/*
 * Gates use of the program on a TurboActivate licence check. SoftwareCanBeUsed first asks the
 * library whether the product is genuine. When the product is not activated, it falls through to
 * ShowTrial, which starts or resumes a system-wide verified trial. Both methods report problems in
 * message boxes and answer with a plain yes or no. The second namespace adds exception types, each
 * fixed to one message and all deriving from TurboActivateException.
 */
using System;
using System.Windows.Forms;
using wyDay.TurboActivate;

namespace BELDAVIO
{
    public class LimeLM
    {
        /// <summary>
        /// Created once per LimeLM instance in the constructor; both checks below go through this
        /// one object.
        /// </summary>
        private readonly TurboActivate ta;
        /// <summary>
        /// This value and the grace period are both zero and are only passed on to IsGenuine.
        /// </summary>
        private const uint DaysBetweenChecks = 0;
        private const uint GracePeriodLength = 0;
        private bool isGenuine; // true if product is genuine; otherwise, false.
        /// <summary>
        /// The same flags are used to start the trial and to read its days left, so both calls
        /// refer to one trial.
        /// </summary>
        private readonly TA_Flags trialFlags = TA_Flags.TA_SYSTEM | TA_Flags.TA_VERIFIED_TRIAL;

        public LimeLM()            
        {

            //initialize TurboActivate with our Product Key
            ta = new TurboActivate("YOUR_VERSION_GUID", null);


        }



        /// <summary>
        /// Returns true without calling the library when show is false. Otherwise it starts or
        /// resumes the trial and returns true only if days remain. An expired trial is swallowed by
        /// the first catch, leaves timeLeft at 0 and so ends in the zero-days branch. Any other
        /// library failure shows its message and returns false.
        /// </summary>
        private Boolean ShowTrial(Boolean show)
        {
            if (show == true)
            {
                uint timeLeft = 0;               

                // Check wheter Trial was Started
                try
                {
                    ta.UseTrial(trialFlags,null);
                    timeLeft = ta.TrialDaysRemaining(trialFlags);
                }
                catch (TrialExpiredException) { }
                catch (TurboActivateException ex)
                {
                    MessageBox.Show("Failed to start the trial: " + ex.Message);
                    return false;
                }                

                // if no days remaining, then show a message
                if (timeLeft == 0)
                {
                    // timeLeft is always 0 when this runs, so the message shows a zero count.
                    MessageBox.Show("Your trial expires in " + timeLeft + " days.");                   
                    return false;
                }
               
             }            

            //Now activation is needed          
          
           return true;
        }

     
       
               
      /// <summary>
      /// Returns true when the product is activated and passes the genuine test, or when it is not
      /// activated but its trial still has days. Returns false if the check throws or an activated
      /// copy fails the genuine test. A copy that is not activated always goes through ShowTrial,
      /// whatever the genuine result.
      /// </summary>
      public  Boolean SoftwareCanBeUsed()
        {
            

            // check if product is genuine
            try
            {
                IsGenuineResult result = ta.IsGenuine(DaysBetweenChecks, GracePeriodLength, true, false); //See help for full explanation
                // An internet error counts as genuine, so being offline during the check does not
                // by itself block use.
                isGenuine = result == IsGenuineResult.Genuine || result == IsGenuineResult.GenuineFeaturesChanged || result == IsGenuineResult.InternetError;

                if (isGenuine == false && ta.IsActivated() == true)
                {                    
                    MessageBox.Show("You are not activated. Please, use license manager to activate or contact us. support@vendor.example");                    
                    return false;
                }                
            }
            catch (TurboActivateException e)
            {
                MessageBox.Show("Failed to check if activated: " + e.Message);
                return false;
            }

            //Start trial code
            
               if (!ta.IsActivated())
               {
                   if (ShowTrial(true))                    
                   return true;                  
                
                   return false;
               }

            return true;
        }
    }
}

namespace wyDay.TurboActivate
{
    /// <summary>
    /// Each of these exceptions carries only its fixed message, so callers tell them apart by type.
    /// </summary>
    public class AccountCanceledException : TurboActivateException
    {
        public AccountCanceledException()
            : base("Can't activate because the LimeLM account is cancelled.")
        { }
    }

    public class PkeyRevokedException : TurboActivateException
    {
        public PkeyRevokedException()
            : base("The product key has been revoked.")
        { }
    }

    public class NotActivatedException : TurboActivateException
    {
        public NotActivatedException()
            : base("The product needs to be activated.")
        { }
    }

    public class TrialExtUsedException : TurboActivateException
    {
        public TrialExtUsedException()
            : base("The trial extension has already been used.")
        { }
    }

    public class TrialExtExpiredException : TurboActivateException
    {
        public TrialExtExpiredException()
            : base("The trial extension has expired.")
        { }
    }

    /// <summary>
    /// Base for every exception type above; catching it catches all of them.
    /// </summary>
    public class TurboActivateException : Exception
    {
        public TurboActivateException(string message)
            : base(message)
        { }
    }
}
