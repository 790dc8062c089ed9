/*
 * Two empty data contracts: LDString with no base, and LDAccessScope deriving from LDEnum.
 */
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDString
    {
    }

    [DataContract]
    public class LDAccessScope : LDEnum
    {
    }
}
