using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace wyDay.TurboActivate
{
    /// <summary>
    /// Occurs when a trial expired callback is triggered AND with the result (expired normally or expired fraudulently).
    /// </summary>
    public delegate void TrialCallbackHandler(object sender, StatusArgs e);

    /// <summary>
    /// The result of the IsGenuine function
    /// </summary>
    public enum IsGenuineResult
    {
        /// <summary>
        /// Genuine
        /// </summary>
        Genuine = 0,

        /// <summary>
        /// Has been downgraded. 
        /// Means that the features changed since activating.
        /// </summary>
        GenuineFeaturesChanged = 1,

        /// <summary>
        /// Not activated or fradulent change has been detected.
        /// </summary>
        NotGenuine = 2,

        /// <summary>
        /// In a virtual machine.
        /// </summary>
        NotGenuineInVM = 3,

        /// <summary>
        /// There was an internet connection error.
        /// </summary>
        InternetError = 4
    }

    /// <summary>
    /// Flags used for TA_Flags (used by TA_UseTrialKey and TA_UseOffline)
    /// </summary>
    [Flags]
    public enum TA_Flags : UInt32
    {
        /// <summary>
        /// Make keys,locks,trials,activations,etc global to the computer (i.e. shared by all users)
        /// You need to run as Administrator to get global access.
        /// </summary>
        TA_SYSTEM = 0x0001,

        /// <summary>
        /// Make keys,locks,trials,activations,etc for the current user only
        /// </summary>
        TA_USER = 0x000002,

        /// <summary>
        /// Disallow trials and activations in virtual machines. 
        /// </summary>
        TA_DISALLOW_VM = 0x00000004,

        /// <summary>
        /// Tell TurboActivate the key is unverified.
        /// Re-verification will be required at the end of the trial period.
        /// Only applicable for trial keys; not activation keys.
        /// </summary>
        TA_UNVERIFIED_TRIAL = 0x00000010,

        /// <summary>
        /// Tell TurboActivate that the key has been verified.
        /// </summary>
        TA_VERIFIED_TRIAL = 0x00000020
    }

    /// <summary>
    /// Flags for TA_DateCheckAndSet
    /// </summary>
    [Flags]
    public enum TA_DateCheckFlags : UInt32
    {
        /// <summary>
        /// Don't re-check the current date online.
        /// </summary>
        TA_HAS_NOT_EXPIRED = 0x00000001,
    }


    /// <summary>
    /// Result parameter for trial expiration
    /// </summary>
    public enum TA_TrialStatus : UInt32
    {
        /// <summary>
        /// End-user legitimately expired trial (not fraudulently)
        /// </summary>
        TA_CB_EXPIRED = 0x00000000,

        /// <summary>
        ///  End-user fraudulently expired trial
        /// </summary>
        TA_CB_EXPIRED_FRAUD = 0x00000001
    }
}
