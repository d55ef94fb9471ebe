/*
 * Declares a key type whose only member returns its modulus as bytes.
 */
namespace IXVEVO.Server.LANRAVAN.SDK.Helper.Rsa
{
    public interface IRsaKey
    {
        byte[] modulus();
    }
}
