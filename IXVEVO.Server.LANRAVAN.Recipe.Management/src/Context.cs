/*
 * Bundles an ID, a name, a recipe and a callback string into one value.
 */
namespace IXVEVO.Server.LANRAVAN.Recipe.Management
{
    public class Context
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public Recipe Data { get; set; }
        public string Callback { get; set; }
    }
}
