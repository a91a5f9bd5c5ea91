/*
 * Enumerates two roles; Associate is zero, so default(RolType) yields Associate.
 */
using System.Web;

namespace Insurance.Utils
{
    public enum RolType
    {
        Associate =0,
        Administrator=1,
    }
}
