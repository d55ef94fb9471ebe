/*
 * An internal class with no state or logic; its only member is an empty constructor.
 */
namespace IXVEVO.Server.LANRAVAN.Recipe.Management
{
    class PowershellScriptAction
    {
        public PowershellScriptAction()
        {

        }

    }
}
