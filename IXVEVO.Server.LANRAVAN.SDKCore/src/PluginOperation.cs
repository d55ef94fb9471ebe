namespace IXVEVO.Server.LANRAVAN.SDKCore
{
 ///<summary>
 ///Definition of plugin operation
 ///</summary>
    public enum PluginOperation
    {
        CREATE, EDIT, CLONE, DEPLOY
    }
}
