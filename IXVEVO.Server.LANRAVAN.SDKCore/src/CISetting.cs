/*
 * Holds the name, kind and data type that every setting description shares; the type parameter is
 * the concrete subclass, so GetCISetting returns this same object typed as that subclass.
 */
using IXVEVO.Server.LANRAVAN.Common;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    public abstract class CISetting<T> where T : CISetting<T>
    {
        public string settingName = null;
        public CISettingType settingType = CISettingType.SCRIPT;
        public Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType dataType = null;

        public T GetCISetting
        {
            get { return (T)this; }
        }
    }
}
