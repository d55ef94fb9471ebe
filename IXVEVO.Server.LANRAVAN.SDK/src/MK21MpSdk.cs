using System.Management;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.SDK;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    public enum PRBIOSConfigurationFlags
    {
        ENABLE_NETWORK_BASED_RECOVERY = 1,
        ENABLE_WIFI = 2,
        RESERVED = 4,
        ATA_SECURITY_ERASE_UNIT_NORMAL_MODE = 8,
        ATA_SECURITY_ERASE_UNIT_CRYPTOGRAPHICALLY = 32
    }

    public enum PRREConfigurationFlags
    {
        INCLUDE_DRDVD = 1
    }

    /// <summary>
    /// Represents days of the week
    /// NOTE: values are combined using bitwise OR | to specify a combination of days in policy xml
    /// </summary>
    public enum PRDayOfTheWeek
    {
        INVALID_DAY = 0,
        SUNDAY = 1,
        MONDAY = 2,
        TUESDAY = 4,
        WEDNESDAY = 8,
        THURSDAY = 16,
        FRIDAY = 32,
        SATURDAY = 64,
        EVERY_WEEK = 128
    }

    public enum PRRecoveryEnvironmentLocation
    {
        IXVEVO,
        CUSTOM
    }

    public enum PRRecoveryImageLocation
    {
        IXVEVO,
        CUSTOM
    }

    /// <summary>
    /// Platform Recovery provision data type flags
    /// </summary>
    public enum PRProvisionType
    {
        CUSTOM_RECOVERY_ENVIRONMENT = 1,
        CUSTOM_OS_IMAGE = 2,
        CONFIGURATION_DATA = 4,
        TRIGGER_RECOVERY_DATA = 8,
        SCHEDULE_RECOVERY_DATA = 16
    }
}
