using System;

namespace wyDay.TurboActivate
{
    /// <summary>
    /// Receives trial status changes through StatusArgs.
    /// </summary>
    public delegate void TrialCallbackHandler(object sender, StatusArgs e);

    /// <summary>
    /// The enum returned by TurboActivate's IsGenuine() method.
    /// </summary>
    public enum IsGenuineResult
    {
        /// <summary>
        /// Means IsGenuine() returned successfully.
        /// </summary>
        Genuine,

        /// <summary>
        /// The check succeeded, but the hardware features differ from those recorded at activation.
        /// </summary>
        GenuineFeaturesChanged,

        /// <summary>
        /// Means now the key is invalid.
        /// </summary>
        NotGenuine,

        /// <summary>
        /// The check failed because the app is running in a virtual machine.
        /// </summary>
        NotGenuineInVM,

        /// <summary>
        /// The check could not reach the server.
        /// </summary>
        InternetError
    };

    /// <summary>
    /// Flags for date checks.
    /// </summary>
    [Flags]
    public enum TA_DateCheckFlags : uint
    {
        TA_HAS_NOT_EXPIRED = 0x00000001
    }

    [Flags]
    public enum TA_Flags : uint
    {
        /// <summary>
        /// Data stored globally.
        /// </summary>
        TA_SYSTEM = 0x00000001,

        /// <summary>
        /// Data stored per-user.
        /// </summary>
        TA_USER = 0x00000002,

        /// <summary>
        /// Indicates that the trial will be saved so running the app
        /// in a VM will disallow use of the trial.
        /// </summary>
        TA_DISALLOW_VM = 0x00000004,

        /// <summary>
        /// The trial is tracked without server verification.
        /// </summary>
        TA_UNVERIFIED_TRIAL = 0x00000010,

        /// <summary>
        /// The trial is verified with the server.
        /// </summary>
        TA_VERIFIED_TRIAL = 0x00000020
    }
    /// <summary>
    /// TrialStatus enum is now passed into the trial callback with the StatusArgs class.
    /// </summary>
    public enum TA_TrialStatus : uint
    {
        /// <summary>
        /// The trial has expired legitimately.
        /// </summary>
        TA_CB_EXPIRED = 0,

        /// <summary>
        /// The trial has expired but the user tampered with the date.
        /// </summary>
        TA_CB_EXPIRED_FRAUD = 1
    };

}
