/*
 * Declares a two-value enum naming the kinds of login.
 */
using System.Management;

namespace BELDAVIO
{
    public enum LoginType
    {
        AutodeskId,
        CustomerUserId
    }
}
