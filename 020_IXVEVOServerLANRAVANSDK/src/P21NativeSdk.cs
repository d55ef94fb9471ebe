using System.Management;
using System.Xml.Serialization;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.SDK;

namespace IXVEVO.Server.LANRAVAN.SDK
{
}
