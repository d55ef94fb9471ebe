// The report node's device and compliance models: what ReportUtils reads from the site for one device.
using System;

namespace IXVEVO.Server.LANRAVAN.Report
{
    public class DeviceInformation
    {
        public string DeviceId { get; set; }
        public string Model { get; set; }
        public string DeviceName { get; set; }
        public string Processor { get; set; }
        public string SerialNumber { get; set; }
        public string OSName { get; set; }
        public string OSVersion { get; set; }
        public string PhysicalMemorySize { get; set; }
    }

    public class DeviceComplianceStatus
    {
        public bool Status { get; set; }
        public DateTime ComplianceStartTime { get; set; }
        public string CI_ModelName { get; set; }
    }

    public class DeviceComplianceInformation
    {
        public DeviceComplianceStatus ComplianceStatus { get; set; }
        public DeviceInformation DeviceInfo { get; set; }
    }

    public enum BiosPasswordResultStatus
    {
        Set,
        NotSet,
        Unknown
    }

    /// <summary>A platform of a collection: its baseboard product id and its model name.</summary>
    [Serializable]
    public class ComputerProduct
    {
        public ComputerProduct(string product, string model)
        {
            BaseboardProductId = product;
            ModelName = model;
        }

        public string BaseboardProductId { get; }
        public string ModelName { get; }

        public override bool Equals(object obj)
        {
            ComputerProduct other = obj as ComputerProduct;
            return other != null && other.BaseboardProductId == BaseboardProductId && other.ModelName == ModelName;
        }

        public override int GetHashCode()
        {
            return (BaseboardProductId + "|" + ModelName).GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", ModelName, BaseboardProductId);
        }
    }
}
