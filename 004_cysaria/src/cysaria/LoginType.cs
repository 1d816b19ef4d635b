/*
 * Two login kinds: AutodeskId is 0 and CustomerUserId is 1.
 */
namespace cysaria
{
    public enum LoginType
    {
        AutodeskId,
        CustomerUserId
    }
}
