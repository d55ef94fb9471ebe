/*
 * Declares an empty class with only a public parameterless constructor.
 */
using System.Dynamic;

namespace IXVEVO.Logging.Serilog
{
    public class LogContent
    {
        #region Public Constructors

        public LogContent()
        {
        }

        #endregion
    }
}
