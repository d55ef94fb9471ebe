/*
 * Declares an internal class with no fields and an empty public constructor.
 */
namespace IXVEVO.Server.LANRAVAN.Common
{
    internal class Globals
    {
        public Globals() {
        }
    }
}
