/*
 * One entry of a credential policy: up to three credentials that must all be presented. An unused
 * place holds "No credential at all". Two entries are equal when they name the same credentials in
 * any order, as their stored number (the sum of the credentials' bits) does not keep the order.
 */
using System.Linq;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    public class CredentialTuple
    {
        public string Primary { get; set; } = UIFactorName.NoCredential;

        public string Secondary { get; set; } = UIFactorName.NoCredential;

        public string Tertiary { get; set; } = UIFactorName.NoCredential;

        private string[] Names()
        {
            return new[] { Primary, Secondary, Tertiary }.OrderBy(name => name, System.StringComparer.Ordinal).ToArray();
        }

        public override bool Equals(object obj)
        {
            CredentialTuple other = obj as CredentialTuple;
            return other != null && Names().SequenceEqual(other.Names());
        }

        public override int GetHashCode()
        {
            return string.Join("|", Names()).GetHashCode();
        }

        /// <summary>The credentials in use joined with " + ", e.g. "PIN + Password".</summary>
        public override string ToString()
        {
            return string.Join(" + ", new[] { Primary, Secondary, Tertiary }.Where(name => name != UIFactorName.NoCredential));
        }
    }
}
