/*
 * Enumerations for recovery provisioning, each value with its own bit so they can be combined as
 * masks; the image and recovery environment location enums choose between IXVEVO and CUSTOM.
 */
using System;
namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    public enum PRProvisionType
    {
        CUSTOM_RECOVERY_ENVIRONMENT = 0x00000001,
        CUSTOM_OS_IMAGE = 0x00000002,
        CONFIGURATION_DATA = 0x00000004,
        TRIGGER_RECOVERY_DATA = 0x00000008,
        SCHEDULE_RECOVERY_DATA = 0x00000010,
    }
    public enum PRRecoveryImageLocation
    {
        IXVEVO,
        CUSTOM
    }
    public enum PRRecoveryEnvironmentLocation
    {
        IXVEVO,
        CUSTOM
    }
    public enum PRDayOfTheWeek
    {
        INVALID_DAY = 0x00000000,
        SUNDAY = 0x00000001,
        MONDAY = 0x00000002,
        TUESDAY = 0x00000004,
        WEDNESDAY = 0x00000008,
        THURSDAY = 0x00000010,
        FRIDAY = 0x00000020,
        SATURDAY = 0x00000040,
        /// <summary>
        /// EVERY_WEEK sits at bit 0x80, above all seven day bits.
        /// </summary>
        EVERY_WEEK = 0x00000080
    }
    [Flags]
    public enum PRREConfigurationFlags : uint
    {
        OS_ONLY = 0x00000000,
        INCLUDE_DRDVD = 0x00000001,
        CORPBASIC = 0x00000004,
        /// <summary>
        /// 0x24 contains CORPBASIC's 0x04 bit plus 0x20, so HasFlag(CORPBASIC) is true for
        /// CORPREADY.
        /// </summary>
        CORPREADY = 0x00000024,
	    ENFORCE_ROLLBACK_PREVENTION = 0x00000040
    }
}
