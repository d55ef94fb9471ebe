namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    /// <summary>
    /// Url
    /// </summary>
    public class Url : KbItem
    {
        /// <summary>
        /// Name
        /// </summary>
        public string Name;

        /// <summary>
        /// Link
        /// </summary>
        public string Link;
    }
}
