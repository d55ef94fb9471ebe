// Why CredentialValidator.IsAddAllowed accepts or refuses a new credential entry.
namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    public enum CredentialValidationResult
    {
        INVALID,
        DUPLICATE,
        PRIMARY_PRESENT_ALONE,
        PRIMARY_PRESENT_IN_COMBINATION,
        SUCCESS
    }
}
