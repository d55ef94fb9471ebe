namespace IXVEVO.ManageabilityData.KnowledgeBase.Dependency
{
    /// <summary>
    /// DisplayNameLocalized
    /// </summary>
    public class DisplayNameLocalized : LocalizedMsg
    {
        /// <summary>
        /// Local
        /// </summary>
        /// <param name="compDep">IComponentDependency</param>
        public void Localize(IComponentDependency compDep)
        {
            // Localize fills DisplayMsg, so it must run before the check below reads it.
            Localize();
            // A null or empty localized message keeps the DisplayName already read from the XML
            // attribute.
            if (string.IsNullOrEmpty(DisplayMsg) == false)
            {
                compDep.DisplayName = DisplayMsg;
            }
        }
    }
}
