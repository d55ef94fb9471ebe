namespace IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces
{
    public interface IBiosPasswordRequired
    {
        /// <summary>
        /// This is write-only. Implementers decide where the password is stored.
        /// </summary>
        string BaselineBiosPassword { set; }
    }
}
