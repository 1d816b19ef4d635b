/*
 * Declares an enum for two login kinds, with default values 0 and 1.
 */
namespace raldadex
{
    public enum LoginType
    {
        AutodeskId,
        CustomerUserId
    }
}
