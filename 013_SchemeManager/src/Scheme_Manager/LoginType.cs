/*
 * Lists the two kinds of login the program distinguishes.
 */
namespace Scheme_Manager
{
    public enum LoginType { AutodeskId, CustomerUserId }
}
