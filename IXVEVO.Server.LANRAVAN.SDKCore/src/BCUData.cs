/*
 * Holds the intended state of one BIOS setting: whether it is enforced, its access mode, its
 * value, the alias definitions for its BIOS name and whether BIOS authentication applies. An
 * object is built by either constructor and can later be refilled by FillBCUData, which changes
 * only enforcement, access mode and value. Equals and ToString both read the current value field,
 * so they reflect the latest fill.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    public class BCUData
    {
        public bool propertyEnforcement;
        public PropertyAccessMode propertyAccessMode;
        public dynamic propertyValue;
        public List<com.hp.dfm.biosalias.AliasSetting.SettingDefinition> propertyBIOSName;
        public bool BiosAuthentication;

        /// <summary>
        /// Defaults describe an enforced, read-write setting with no value, no BIOS name list and
        /// no authentication.
        /// </summary>
        public BCUData()
        {
            this.propertyEnforcement = true;
            this.propertyAccessMode = PropertyAccessMode.RD_WR;
            this.propertyValue = null;
            this.propertyBIOSName = null;
            this.BiosAuthentication = false;
        }

        public override string ToString()
        {
            if (this.propertyValue != null)
                return "Property Value: " + this.propertyValue.ToString();
            else
                return "BCU Property Value is null.";
        }

        /// <summary>
        /// propertyBIOSName is not assigned here, so it keeps its default of null.
        /// </summary>
        public BCUData(bool propertyEnforcement, PropertyAccessMode propertyAccessMode, bool biosAuthentication, object propertyValue)
        {
            this.propertyEnforcement = propertyEnforcement;
            this.propertyAccessMode = propertyAccessMode;
            this.propertyValue = propertyValue;
            this.BiosAuthentication = biosAuthentication;
        }

        /// <summary>
        /// To Fill BCUDAta
        /// </summary>
        /// <param name="propertyEnforcement">Enforcement flag</param>
        /// <param name="propertyAccessMode">Valid Enum</param>
        /// <param name="propertyValue">Changing Property Value</param>
        public void FillBCUData(bool propertyEnforcement, PropertyAccessMode propertyAccessMode, object propertyValue)
        {
            this.propertyEnforcement = propertyEnforcement;
            this.propertyAccessMode = propertyAccessMode;
            this.propertyValue = propertyValue;
        }

        /// <summary>
        /// To check BCU Property value is Equals to this instance
        /// </summary>
        /// <param name="other">BCU Property value</param>
        /// <returns>true if value Equals</returns>
        public bool Equals(BCUData other)
        {
            // Because propertyValue is dynamic, == is bound at runtime to the operands' actual
            // types. BiosAuthentication and propertyBIOSName take no part in the comparison. other
            // must not be null, since its fields are read directly.
            if (this.propertyEnforcement == other.propertyEnforcement && this.propertyAccessMode == other.propertyAccessMode && this.propertyValue == other.propertyValue)
            {
                return true;
            }
            else
                return false;
        }
    }
}
