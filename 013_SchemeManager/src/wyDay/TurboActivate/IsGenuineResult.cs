/*
 * Possible outcomes of a genuineness check, from genuine through to an internet error.
 */
namespace wyDay.TurboActivate
{
    public enum IsGenuineResult {Genuine, GenuineFeaturesChanged, NotGenuine, NotGenuineInVM, InternetError}
}
