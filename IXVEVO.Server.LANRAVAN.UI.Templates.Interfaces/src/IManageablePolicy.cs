namespace IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces
{
    public interface IManageablePolicy
    {
        /// <summary>
        /// True requests that the policy stop being managed.
        /// </summary>
        bool Unmanage { set; get; }
    }
}
