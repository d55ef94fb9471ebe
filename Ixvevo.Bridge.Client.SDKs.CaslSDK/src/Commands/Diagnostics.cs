/*
 * Wraps numbered BIOS WMI commands that read and write a warranty date and two battery charge
 * control values. It also runs a battery diagnostic that turns SMBIOS identity strings, BIOS
 * enumeration settings read over WMI and battery information XML into result codes. Most public
 * methods block on asynchronous WMIHelper or SMBiosHelper calls through Task.Run and swallow
 * exceptions, returning false, zero or a sentinel instead of throwing. GetWarranty and SetWarranty
 * share the year digit format cached in CaslSdkHelper, and whichever runs first resolves it.
 * GetSMBIOSInformation fills static identity fields and FamilyType, which GetBatteryTest then
 * reads to choose which settings to query and which charge test skips apply.
 */
using Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper;
using Ixvevo.Bridge.Client.SDKs.SmbiosSDK;
using Ixvevo.Bridge.Client.SDKs.WMISDK;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;

namespace Ixvevo.Bridge.Client.SDKs.CaslSDK.Commands
{
    /// <summary>
    /// Declares no instance fields: the identity strings and FamilyType are static, so all
    /// instances and threads share them. A GetBatteryTest on one instance sees the values left by
    /// GetSMBIOSInformation on another, although GetBatteryTest refreshes that static state itself
    /// before using it.
    /// </summary>
    public class Diagnostics : IDisposable
    {
        #region BCU Commands

        /// <summary>
        /// Reads the warranty date through BIOS WMI command 1, type 16, with a 128-byte return
        /// buffer. The year digit format is resolved before the data is converted, and it is cached
        /// in CaslSdkHelper for later calls. It returns false on any exception or a non-zero return
        /// code.
        /// </summary>
        public virtual bool GetWarranty(ref string szWarranty)
        {
            // Stays false unless the firmware call returns code 0 and the warranty bytes convert,
            // so every failure path, including the empty catch below, reports false. szWarranty is
            // written, if at all, only by the converter at the end.
            bool bRetVal = false;
            try
            {
                // The arguments are command 1, type 16, no input data and a 128-byte return size.
                // Task.Run moves the await onto a thread-pool thread, so blocking on .Result does
                // not wait on the caller's synchronization context. A faulted task surfaces as an
                // AggregateException, which the catch below absorbs.
                JObject WarrantyResponse = Task.Run(async () => await WMIHelper.ExecuteBiosWmiCommandAsync(1, 16, 0, null, 128)).Result;
                // If the response has no returnCode key, the indexer yields null and ToObject
                // throws, which lands in the catch and returns false. Any non-zero code skips both
                // the year format lookup and the conversion.
                if (WarrantyResponse["returnCode"].ToObject<int>() == 0)
                {
                    // The year digit width is queried from the firmware once and cached. If that
                    // query fails, the width stays NotInitialized and conversion is skipped, so
                    // the method returns false.
                    if (CaslSdkHelper.eBiosFeatureWareantyYearDigits == InitializationType.NotInitialized)
                    {
                        bool isSupported = false;
                        // The call's return value says whether the query worked, and isSupported
                        // says which format applies: true selects four-digit years, false
                        // two-digit years.
                        if (CaslSdkHelper.GetFeatureWarrantyYearDigits(ref isSupported))
                        {
                            if (isSupported)
                            {
                                // The cached field is reached through the CaslSdkHelper type, so
                                // the value chosen here is reused by SetWarranty and by later
                                // calls, and the firmware is not asked again while it stays set.
                                CaslSdkHelper.eBiosFeatureWareantyYearDigits = InitializationType.FourDigitsYear;
                            }
                            else
                            {
                                CaslSdkHelper.eBiosFeatureWareantyYearDigits = InitializationType.TwoDigitsYear;
                            }
                        }
                    }

                    if (CaslSdkHelper.eBiosFeatureWareantyYearDigits != InitializationType.NotInitialized)
                    {
                        byte[] warrantyDateRaw = new byte[128];
                        // This replaces the preallocated buffer, so the array length is whatever
                        // the firmware returned.
                        warrantyDateRaw = WarrantyResponse["returnData"].ToObject<byte[]>();

                        // The converter's boolean result becomes the method's result, so a zero
                        // return code alone does not make GetWarranty succeed.
                        bRetVal = CaslSdkHelper.ConvertWarrantyArrayToString(warrantyDateRaw, ref szWarranty);
                    }
                }
            }
            catch (Exception)
            {
            }

            return bRetVal;
        }

        /// <summary>
        /// Writes the warranty date through BIOS WMI command 2, type 16. It requires the year digit
        /// format, because the payload is 8 bytes for four-digit years and 6 bytes for two-digit
        /// years.
        /// </summary>
        public bool SetWarranty(string szWarranty)
        {
            // Stays false unless the warranty string converts and the write command returns code
            // 0. The bare catch below turns any exception, including one from a missing returnCode
            // key, into false.
            bool ret = false;
            try
            {
                // This is the same lazy lookup as in GetWarranty. Whichever of the two runs first
                // resolves and caches the year format, and a failed lookup leaves it unset, so
                // this method returns false without calling the firmware.
                if (CaslSdkHelper.eBiosFeatureWareantyYearDigits == InitializationType.NotInitialized)
                {
                    bool isSupported = false;
                    if (CaslSdkHelper.GetFeatureWarrantyYearDigits(ref isSupported))
                    {
                        if (isSupported)
                        {
                            CaslSdkHelper.eBiosFeatureWareantyYearDigits = InitializationType.FourDigitsYear;
                        }
                        else
                        {
                            CaslSdkHelper.eBiosFeatureWareantyYearDigits = InitializationType.TwoDigitsYear;
                        }
                    }
                }

                if (CaslSdkHelper.eBiosFeatureWareantyYearDigits != InitializationType.NotInitialized)
                {
                    // Command 2 with type 16 is the write counterpart of the read in GetWarranty,
                    // which uses command 1 with the same type.
                    int command = 2;
                    int commandType = 16;
                    int inputDataSize = 0;

                    byte[] inputData = null;
                    // Zero because the write asks for no data back; only returnCode is inspected.
                    int returnDataSize = 0;

                    if (CaslSdkHelper.eBiosFeatureWareantyYearDigits == InitializationType.FourDigitsYear)
                    {
                        // The converter fills this preallocated array in place, and its length is
                        // the size reported to the firmware through inputDataSize.
                        inputData = new byte[8];
                        inputDataSize = 8;
                    }
                    else
                    {
                        inputData = new byte[6];
                        inputDataSize = 6;
                    }

                    // No WMI call is made if the string cannot be converted into a buffer of that
                    // size.
                    if (CaslSdkHelper.ConvertWarrantyDateStringToDataArray(szWarranty, inputData))
                    {
                        // The named locals are captured by the lambda. The call blocks through
                        // .Result, and a faulted task raises an AggregateException into the bare
                        // catch.
                        JObject warrantyResponse = Task.Run(
                            async () =>
                                await WMIHelper.ExecuteBiosWmiCommandAsync(
                                    command,
                                    commandType,
                                    inputDataSize,
                                    inputData,
                                    returnDataSize)).Result;
                        // Only code 0 counts as success; any other code returns false with no
                        // further detail.
                        if (warrantyResponse["returnCode"].ToObject<int>() == 0)
                        {
                            ret = true;
                        }
                    }
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Reads the 4-byte charge control value through command 1, type 31, and converts it with
        /// ConvertByteToWord. The ref value is left untouched on failure.
        /// </summary>
        public bool GetBatteryChargeControl(ref ulong ulBatteryChargeControl)
        {
            bool bRetVal = false;
            try
            {
                // Command 1 with type 31 reads the charge control value: no input is sent and 4
                // bytes are requested back. SetBatteryChargeControl writes the same type with
                // command 2.
                JObject batteryResponse = Task.Run(async () => await WMIHelper.ExecuteBiosWmiCommandAsync(
                                            1,
                                            31,
                                            0,
                                            null,
                                            4)).Result;
                if (batteryResponse["returnCode"].ToObject<int>() == 0)
                {
                    byte[] powerControlRawData = new byte[4];
                    // The array allocated on the line above is discarded, so the length handed to
                    // ConvertByteToWord is whatever returnData held, not necessarily 4.
                    powerControlRawData = batteryResponse["returnData"].ToObject<byte[]>();

                    // ConvertByteToWord builds the ulong from the returned bytes and decides
                    // success, and its result is the method's result.
                    bRetVal = CaslSdkHelper.ConvertByteToWord(powerControlRawData, ref ulBatteryChargeControl);
                }
            }
            catch (Exception)
            {
            }

            return bRetVal;
        }
        /// <summary>
        /// Same as GetBatteryChargeControl but uses command type 43.
        /// </summary>
        public bool GetBatteryChargeControlOverride(ref ulong ulBatteryChargeControlOverride)
        {
            bool bRetVal = false;

            try
            {
                // Type 43 pairs this read with SetBatteryChargeControlOverride, which writes type
                // 43 with command 2.
                JObject batteryResponse = Task.Run(async () => await WMIHelper.ExecuteBiosWmiCommandAsync(
                                            1,
                                            43,
                                            0,
                                            null,
                                            4)).Result;

                if (batteryResponse["returnCode"].ToObject<int>() == 0)
                {
                    byte[] powerControlRawData = new byte[4];
                    // As in GetBatteryChargeControl, the preallocated array is replaced by the
                    // returned bytes before conversion.
                    powerControlRawData = batteryResponse["returnData"].ToObject<byte[]>();

                    bRetVal = CaslSdkHelper.ConvertByteToWord(powerControlRawData, ref ulBatteryChargeControlOverride);
                }
            }
            catch (Exception)
            {
            }

            return bRetVal;
        }

        /// <summary>
        /// Writes the override value as 4 bytes through command 2, type 43. Success depends only on
        /// a zero return code.
        /// </summary>
        public bool SetBatteryChargeControlOverride(ulong ulBatteryChargeControlOverride)
        {
            bool bRetVal = false;

            try
            {
                // Because the input buffer is built inside the lambda, an exception from
                // ConvertWordToBytes also surfaces through .Result as an AggregateException and
                // ends in the catch below, returning false.
                JObject batteryResponse = Task.Run(async () =>
                {
                    int command = 2;

                    int commandType = 43;
                    int inputDataSize = 4;

                    // Four bytes are allocated because inputDataSize is 4, and the same size is
                    // sent to the firmware.
                    byte[] inputData = new byte[inputDataSize];
                    int returnDataSize = 0;

                    // ConvertWordToBytes writes the ulong into the 4-byte array in place. Nothing
                    // from this call is checked, so the write proceeds with whatever the array
                    // then holds.
                    CaslSdkHelper.ConvertWordToBytes(ulBatteryChargeControlOverride, inputData);

                    return await WMIHelper.ExecuteBiosWmiCommandAsync(command, commandType, inputDataSize, inputData, returnDataSize);
                }).Result;

                if (batteryResponse["returnCode"].ToObject<int>() == 0)
                {
                    bRetVal = true;
                }
            }
            catch (Exception)
            {
            }

            return bRetVal;
        }

        /// <summary>
        /// Writes the charge control value as 4 bytes through command 2, type 31.
        /// </summary>
        public bool SetBatteryChargeControl(ulong ulBatteryChargeControl)
        {
            bool bRetVal = false;

            try
            {
                // This has the same shape as SetBatteryChargeControlOverride; only the command
                // type differs, 31 here against 43 there.
                JObject batteryResponse = Task.Run(async () =>
                {
                    int command = 2;

                    int commandType = 31;
                    int inputDataSize = 4;

                    byte[] inputData = new byte[inputDataSize];
                    int returnDataSize = 0;

                    // The array is filled in place before the call, and the firmware receives
                    // those 4 bytes as inputData with inputDataSize 4.
                    CaslSdkHelper.ConvertWordToBytes(ulBatteryChargeControl, inputData);

                    return await WMIHelper.ExecuteBiosWmiCommandAsync(command, commandType, inputDataSize, inputData, returnDataSize);
                }).Result;

                // A non-zero code or an exception makes the method return false. Nothing is read
                // back to confirm the new value.
                if (batteryResponse["returnCode"].ToObject<int>() == 0)
                {
                    bRetVal = true;
                }
            }
            catch (Exception)
            {
            }

            return bRetVal;
        }
        #endregion

        #region Diagnostic Related methods
        /// <summary>
        /// The numeric values are used as ints in FamilyType comparisons, so reordering these
        /// members changes behaviour.
        /// </summary>
        enum HP_SMBIOS_FAMILY {
            HP_FAMILY_UNKNOWN,                   //  0
            HP_FAMILY_BUSINESS_NB,               //  1
            HP_FAMILY_CONSUMER_NB,               //  2
            HP_FAMILY_BUSINESS_PC,               //  3
            HP_FAMILY_CONSUMER_PC,               //  4
            HP_FAMILY_WORKSTATION,               //  5
            HP_FAMILY_RPOS,                      //  6
            HP_FAMILY_MOBILITY,                  //  7
            HP_FAMILY_PROLIANT,                  //  8
            HP_FAMILY_THINCLIENT,                //  9
            HP_FAMILY_TABLET,                    // 10
            HP_FAMILY_SYNERGY,                   // 11
            HP_FAMILY_MOBILE_THINCLIENT,         // 12
            HP_FAMILY_PANGU,                     // 13
            /// <summary>
            /// GetFamilyType returns this member for an unmatched family ID, and
            /// LogFamilyNameString logs it as Family Unknown.
            /// </summary>
            HP_FAMILY_MAX                        // 14
        };

        /// <summary>
        /// Values 0 to 2 are returned as uint by the adaptive battery getters, and 0 (NOT_FOUND)
        /// doubles as their default. SetAdaptiveBatteryExtenderString compares its inputs against
        /// these values.
        /// </summary>
        enum HP_ADAPTIVE_BATTERY_RESULT {
            HP_ADAPTIVE_BATTERY_NOT_FOUND,
            HP_ADAPTIVE_BATTERY_ENABLED,
            HP_ADAPTIVE_BATTERY_DISABLED,
            HP_ADAPTIVE_BATTERY_MAX
        };

        /// <summary>
        /// The numbering matches the result enum above: 0 means no starred status was found, 1
        /// activated and 2 not activated.
        /// </summary>
        enum HP_ADAPTIVE_BATTERY_STATUS_RESULT {
            HP_ADAPTIVE_BATTERY_STATUS_NOT_FOUND,
            HP_ADAPTIVE_BATTERY_STATUS_ACTIVATED,
            HP_ADAPTIVE_BATTERY_STATUS_NOT_ACTIVATED,
            HP_ADAPTIVE_BATTERY_STATUS_MAX
        };

        /// <summary>
        /// GetBatteryHealthManager returns these values as int and falls back to the UNKNOWN member
        /// (3) when no starred option matches. GetBatteryTest prints the chosen member by value at
        /// the end of its log.
        /// </summary>
        enum HP_BAT_HEALTH_MAN_OPTIONS {
            HP_BAT_HEALTH_MAN_OPTIONS_BAT_MAX_DUR,
            HP_BAT_HEALTH_MAN_OPTIONS_BAT_HP_MAN,
            HP_BAT_HEALTH_MAN_OPTIONS_BAT_MAX_HEALTH,
            HP_BAT_HEALTH_MAN_OPTIONS_BAT_UNKNOWN,
            HP_BAT_HEALTH_MAN_OPTIONS_MAX
        };

        /// <summary>
        /// Both BIOS version and product name use index 5. Only the table number passed to
        /// ReadString tells them apart.
        /// </summary>
        const int TYPE_2_BIOS_VERSION_INDEX = 5;
        const int TYPE_2_PRODUCT_NAME_INDEX = 5;
        /// <summary>
        /// GetFamilyID uses this index with table 1. The string it reads is truncated and
        /// upper-cased before GetFamilyType compares it.
        /// </summary>
        const int TYPE_2_FAMILY_NAME_INDEX = 26;

        /// <summary>
        /// Static and shared across instances. It is set by GetSMBIOSInformation and read by
        /// GetBatteryTest.
        /// </summary>
        static int FamilyType;

        /// <summary>
        /// Each identity string starts as "N/A". A reader that fails returns "N/A" itself, while an
        /// exception outside the reader leaves the previous value in place.
        /// </summary>
        static string SystemID = "N/A";
        static string BiosVersion = ("N/A");
        static string FamilyID = ("N/A");
        static string ProductName = ("N/A");

        /// <summary>
        /// GetFamilyType compares these family ID strings with ordinal, case-sensitive equality.
        /// GetFamilyID upper-cases its input, so entries here must stay upper-case to match.
        /// </summary>
        static string HP_SMBIOS_FAMILY_BUSINESS_NB = ("103C_5336AN");
        static string HP_SMBIOS_FAMILY_CONSUMER_NB = ("103C_5335KV");
        static string HP_SMBIOS_FAMILY_PREMIUM_CNB = ("103C_53357S");
        static string HP_SMBIOS_FAMILY_BUSINESS_PC = ("103C_53307F");
        static string HP_SMBIOS_FAMILY_CONSUMER_PC = ("103C_53316J");
        static string HP_SMBIOS_FAMILY_CONSUMER_PC_1C17 = ("103C_53311M");
        static string HP_SMBIOS_FAMILY_WORKSTATION = ("103C_53335X");
        static string HP_SMBIOS_FAMILY_CONSUMER_GS = ("103C_53342T");
        static string HP_SMBIOS_FAMILY_RPOS = ("103C_5330US");
        static string HP_SMBIOS_FAMILY_MOBILITY = ("103C_53354T");
        static string HP_SMBIOS_FAMILY_PROLIANT = ("PROLIANT");
        static string HP_SMBIOS_FAMILY_SYNERGY = ("SYNERGY");
        static string HP_SMBIOS_FAMILY_THINCLIENT = ("103C_53302C");
        static string HP_SMBIOS_FAMILY_MOBILE_THINCLIENT = ("103C_53362C");
        static string HP_SMBIOS_FAMILY_TABLET = ("103C_53374T");
        static string HP_SMBIOS_FAMILY_ELITEPAD = ("103C_5337EZ");
        static string HP_SMBIOS_FAMILY_PANGU = ("S04");

        /// <summary>
        /// Returns the first string from table 0 at index 5, or "N/A" when the list is empty or the
        /// read throws; the exception never leaves this method.
        /// </summary>
        static async Task<string> GetBIOSVersion()
        {
            string bios = ("N/A");

            try {
                List<string> biosVersionRaw = new List<string>();

                // The empty list created above is replaced by the awaited result. A null result
                // would throw on Count and fall back to "N/A" in the catch.
                biosVersionRaw = await SMBiosHelper.ReadString(0, TYPE_2_BIOS_VERSION_INDEX);
                if (biosVersionRaw.Count > 0) {
                    bios = biosVersionRaw[0];
                }
            } catch (Exception) {

            }
            return bios;
        }

        /// <summary>
        /// Same pattern as GetBIOSVersion, reading table 1 at index 5.
        /// </summary>
        static async Task<string> GetProductName()
        {
            string productName = ("N/A");

            try {
                List<string> productNameRaw = new List<string>();

                productNameRaw = await SMBiosHelper.ReadString(1, TYPE_2_PRODUCT_NAME_INDEX);
                if (productNameRaw.Count > 0) {
                    productName = productNameRaw[0];
                }

            } catch (Exception) {

            }
            return productName;
        }

        /// <summary>
        /// Same pattern as GetBIOSVersion, reading table 2. IsPerseusCPC later compares the
        /// returned text to choose the battery care and charge test rules.
        /// </summary>
        static async Task<string> GetSystemID()
        {
            string systemID = ("N/A");

            try {
                List<string> systemIDRaw = new List<string>();

                // The system ID reads table 2, but with the product name index constant.
                systemIDRaw = await SMBiosHelper.ReadString(2, TYPE_2_PRODUCT_NAME_INDEX);
                if (systemIDRaw.Count > 0) {
                    systemID = systemIDRaw[0];
                }

            } catch (Exception) {

            }
            return systemID;
        }

        /// <summary>
        /// Reads table 1 at index 26 and normalises the text for GetFamilyType. On an empty list or
        /// an exception it returns "N/A", which matches no family and maps to the MAX member.
        /// </summary>
        static async Task<string> GetFamilyID()
        {
            string familyID = ("N/A");

            try {
                List<string> familyIDRaw = new List<string>();

                familyIDRaw = await SMBiosHelper.ReadString(1, TYPE_2_FAMILY_NAME_INDEX);
                if (familyIDRaw.Count > 0) {
                    // Only the text before the first space is kept, upper-cased so it can match
                    // the family constants in GetFamilyType. For example, "103c_5336an abc"
                    // becomes "103C_5336AN".
                    familyID = (familyIDRaw[0].IndexOf(" ") > -1) ? familyIDRaw[0].Substring(0, familyIDRaw[0].IndexOf(" ")) : familyIDRaw[0];

                    familyID = familyID.ToUpper();
                }

            } catch (Exception) {

            }
            return familyID;
        }

        static async Task<int> GetBatteriesDetectedAsync()
        {
            return 1;
        }

        /// <summary>
        /// Only these three system IDs match. Any other ID, including "N/A", returns false.
        /// </summary>
        static bool IsPerseusCPC(string SystemID)
        {
            // CompareTo returns 0 only for equal strings, so a value with extra whitespace or a
            // suffix, such as "8375 ", does not match.
            if ((SystemID.CompareTo("8375") == 0) ||
                (SystemID.CompareTo("8376") == 0) ||
                (SystemID.CompareTo("8590") == 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The parameter shadows the static FamilyType, so any value can be logged. Members without
        /// a branch here, such as value 8 or the MAX member returned for unmatched IDs, fall into
        /// the final else and are logged as Family Unknown.
        /// </summary>
        public void LogFamilyNameString(int FamilyType)
        {
            if (FamilyType == (int)HP_SMBIOS_FAMILY.HP_FAMILY_BUSINESS_NB)
            {
                this.BatteryTestWriteLog("FamilyType: " + FamilyType.ToString() + " - Family Business Notebook.\n");
            }
            else if (FamilyType == (int)HP_SMBIOS_FAMILY.HP_FAMILY_CONSUMER_NB)
            { 
                this.BatteryTestWriteLog("FamilyType: " + FamilyType.ToString() + " - Family Consumer Notebook.\n");
            }
            else if (FamilyType == (int)HP_SMBIOS_FAMILY.HP_FAMILY_BUSINESS_PC)
            {
                this.BatteryTestWriteLog("FamilyType: " + FamilyType.ToString() + " - Family Business PC.\n");
            }
            else if (FamilyType == (int)HP_SMBIOS_FAMILY.HP_FAMILY_CONSUMER_PC)
            {
                this.BatteryTestWriteLog("FamilyType: " + FamilyType.ToString() + " - Family Consumer PC.\n");
            }
            else if (FamilyType == (int)HP_SMBIOS_FAMILY.HP_FAMILY_WORKSTATION)
            {
                this.BatteryTestWriteLog("FamilyType: " + FamilyType.ToString() + " - Family Workstation.\n");
            }
            else if (FamilyType == (int)HP_SMBIOS_FAMILY.HP_FAMILY_RPOS)
            {
                this.BatteryTestWriteLog("FamilyType: " + FamilyType.ToString() + " - Family RPOS.\n");
            }
            else if (FamilyType == (int)HP_SMBIOS_FAMILY.HP_FAMILY_MOBILITY)
            {
                this.BatteryTestWriteLog("FamilyType: " + FamilyType.ToString() + " - Family Mobility.\n");
            }
            else if (FamilyType == (int)HP_SMBIOS_FAMILY.HP_FAMILY_THINCLIENT)
            {
                this.BatteryTestWriteLog("FamilyType: " + FamilyType.ToString() + " - Family Thin Client.\n");
            }
            else if (FamilyType == (int)HP_SMBIOS_FAMILY.HP_FAMILY_TABLET)
            {
                this.BatteryTestWriteLog("FamilyType: " + FamilyType.ToString() + " - Family Tablet.\n");
            }
            else if (FamilyType == (int)HP_SMBIOS_FAMILY.HP_FAMILY_MOBILE_THINCLIENT)
            {
                this.BatteryTestWriteLog("FamilyType: " + FamilyType.ToString() + " - Family Mobile Thin Client.\n");
            }
            else
            {
                this.BatteryTestWriteLog("FamilyType: " + FamilyType.ToString() + " - Family Unknown.\n");
            }
        }

        /// <summary>
        /// Several IDs map to the same family, such as the premium and GS IDs to consumer notebook
        /// and ElitePad to business notebook. An unmatched ID, including "N/A", gives
        /// HP_FAMILY_MAX, not UNKNOWN.
        /// </summary>
        static HP_SMBIOS_FAMILY GetFamilyType(string FamilyID)
        {
            // The UNKNOWN start value is always overwritten, because the final else assigns the
            // MAX member, so this method never returns 0.
            HP_SMBIOS_FAMILY FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_UNKNOWN;

            // Equals is ordinal and case-sensitive. A null FamilyID would throw here, while "N/A"
            // simply falls through every branch.
            if (FamilyID.Equals(HP_SMBIOS_FAMILY_BUSINESS_NB))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_BUSINESS_NB;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_CONSUMER_NB))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_CONSUMER_NB;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_PREMIUM_CNB))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_CONSUMER_NB;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_BUSINESS_PC))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_BUSINESS_PC;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_CONSUMER_PC))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_CONSUMER_PC;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_CONSUMER_PC_1C17))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_CONSUMER_PC;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_WORKSTATION))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_WORKSTATION;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_CONSUMER_GS))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_CONSUMER_NB;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_RPOS))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_RPOS;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_MOBILITY))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_MOBILITY;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_PROLIANT))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_PROLIANT;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_SYNERGY))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_SYNERGY;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_THINCLIENT))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_THINCLIENT;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_MOBILE_THINCLIENT))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_MOBILE_THINCLIENT;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_TABLET))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_TABLET;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_ELITEPAD))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_BUSINESS_NB;
            }
            else if (FamilyID.Equals(HP_SMBIOS_FAMILY_PANGU))
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_PANGU;
            }
            else
            {
                FamilyType = HP_SMBIOS_FAMILY.HP_FAMILY_MAX;
            }

            return FamilyType;
        }

        /// <summary>
        /// Returns 1 when the label contains either fixed substring anywhere, and 0 otherwise.
        /// Contains is ordinal and case-sensitive, so a lower-case variant does not match. A null
        /// label throws, and GetBatteryTest's outer catch turns that into a false result.
        /// </summary>
        private int NonHPBatteryDetection(string BatteryCTLabel)
        {
            int result = 0;
            string RecalledStringOne = "0123456789ABCDE";
            string RecalledStringTwo = "20130128A2168-N";

            if (BatteryCTLabel.Contains(RecalledStringOne) || BatteryCTLabel.Contains(RecalledStringTwo))
            {
                result = 1;
            }
            return result;
        }

        static async Task<int> WriteLog(string Message)
        {
            return 1;
        }

        /// <summary>
        /// Always returns 1, even when the write throws.
        /// </summary>
        public int BatteryTestWriteLog(string Message)
        {
            try
            {
                // Wait blocks until WriteLog finishes. A fault arrives as an AggregateException
                // and is ignored, so logging never interrupts the battery test.
                Task.Run(async () => await WriteLog(Message)).Wait();
            } catch (Exception) {

            }
            return 1;
        }

        /// <summary>
        /// Reads four identity strings in order, each in its own try so that one failure does not
        /// stop the rest, then derives FamilyType from the family ID. Because the targets are
        /// static, a failed step keeps the value from an earlier call, or "N/A" if none succeeded.
        /// </summary>
        public void GetSMBIOSInformation()
        {
            try
            {
                // Each reader runs on the thread pool and is waited on here. The reader already
                // swallows its own exceptions, so this catch is reached only by exceptions the
                // reader does not handle itself.
                Task<string> systemID = Task.Run(async () => await GetSystemID());
                systemID.Wait();
                SystemID = systemID.Result;
            } catch (Exception) {
                BatteryTestWriteLog("GetSystemID() threw an exception \n");
            }
            // The value is logged even after a failure, showing either the new string or the one
            // left from before.
            BatteryTestWriteLog("SystemID: " + SystemID + "\n");

            try
            {
                Task<string> biosRev = Task.Run(async () => await GetBIOSVersion());
                biosRev.Wait();
                BiosVersion = biosRev.Result;
            } catch (Exception) {
                BatteryTestWriteLog("GetBIOSVersion() threw an exception \n");
            }
            BatteryTestWriteLog("BIOS Revision: " + BiosVersion + "\n");

            try
            {
                Task<string> productName = Task.Run(async () => await GetProductName());
                productName.Wait();
                ProductName = productName.Result;
            }
            catch (Exception) {
                BatteryTestWriteLog("GetBIOSVersion() threw an exception \n");
            }
            BatteryTestWriteLog("Product Name: " + ProductName + "\n");

            try
            {
                Task<string> familyID = Task.Run(async () => await GetFamilyID());
                familyID.Wait();
                FamilyID = familyID.Result;
            } catch (Exception) {
                BatteryTestWriteLog("GetFamilyID() threw an exception\n");
            }
            BatteryTestWriteLog("FamilyID: " + FamilyID + "\n");

            // FamilyType is derived from the FamilyID now stored, so it also reflects a value left
            // from an earlier call when this call's read failed.
            FamilyType = (int)GetFamilyType(FamilyID);
            LogFamilyNameString(FamilyType);
        }

        /// <summary>
        /// Queries one property of a WMI class and converts the returned JArray into a list whose
        /// elements callers turn into text with ToString. The filter is passed third and the
        /// namespace fourth, the reverse of this method's own parameter order, so keep both orders
        /// in step when editing.
        /// </summary>
        private static async Task<IList<object>> GetWMIPropertyValue(string property, string wmiClass, string wmiNamespace, string filter)
        {
            return (await WMIHelper.GetWmiPropertyMultiValuesAsync<JArray>(property, wmiClass, filter, wmiNamespace)).ToObject<IList<object>>();
        }

        /// <summary>
        /// Counts WMI PnP device IDs containing PNP0C0A. It returns 0 on an exception, and any
        /// count reached before the exception is kept.
        /// </summary>
        public uint GetSupportedBatteryCount()
        {
            const string property = "DeviceId";
            const string wmiClass = "Win32_PnPEntity";
            const string wmiNamespace = "root\\CIMV2";
            uint batCountSupported = 0;

            try
            {
                // A null filter asks for every Win32_PnPEntity instance in root\CIMV2, and each
                // device ID is then tested in memory.
                var wmiResult = Task.Run(async () => await GetWMIPropertyValue(property, wmiClass, wmiNamespace, null));
                wmiResult.Wait();
                IList<object> devIDs = wmiResult.Result;
                for (int index = 0; index < devIDs.Count; index++)
                {
                    // Contains matches anywhere in the ID and is case-sensitive. Each matching
                    // entry adds one, so two matching devices give 2.
                    if (devIDs[index].ToString().Contains("PNP0C0A"))
                    {
                        BatteryTestWriteLog("Found WMI Entry: " + devIDs[index].ToString() + "\n");
                        batCountSupported++;
                    }
                }
            }
            catch (Exception) {
                BatteryTestWriteLog("GetSupportedBatteryCount() threw an exception \n");
            }
            return batCountSupported;
        }

        /// <summary>
        /// Reads the Adaptive Battery Extender enumeration. It returns 1 when the starred option
        /// contains Enable, 2 when it contains Disable, and 0 when neither appears, the setting is
        /// absent or the query throws.
        /// </summary>
        public uint GetAdaptiveBatteryExtender()
        {
            const string property = "Value";
            const string wmiClass = "HPBIOS_BIOSEnumeration";
            const string filter = "Name='Adaptive Battery Extender'";
            const string wmiNamespace = "root\\HP\\InstrumentedBIOS";
            uint ABE_var_val = 0;

            try {
                // The filter selects the setting by name. If the query yields an empty list, the
                // loop never runs and 0 is returned.
                var wmiResult = Task.Run(async () => await GetWMIPropertyValue(property, wmiClass, wmiNamespace, filter));
                wmiResult.Wait();

                IList<object> data = wmiResult.Result;
                for (int index = 0; index < data.Count; index++)
                {
                    // The asterisk prefix marks the option the BIOS reports as currently selected.
                    // The first entry that matches is used, and 0 (NOT_FOUND) is returned if none
                    // match.
                    if (data[index].ToString().Contains("*Enable"))
                    {
                        BatteryTestWriteLog("Adaptive Battery Extender: " + data[index].ToString() + "\n");
                        // The int constant converts to uint without an explicit cast because it is
                        // a non-negative constant.
                        ABE_var_val = (int)HP_ADAPTIVE_BATTERY_RESULT.HP_ADAPTIVE_BATTERY_ENABLED;
                        break;
                    }
                    else if (data[index].ToString().Contains("*Disable"))
                    {
                        // This branch is reached only when the entry has no "*Enable", so an entry
                        // carrying both markers is reported as enabled by the branch above.
                        BatteryTestWriteLog("Adaptive Battery Extender: " + data[index].ToString() + "\n");
                        ABE_var_val = (int)HP_ADAPTIVE_BATTERY_RESULT.HP_ADAPTIVE_BATTERY_DISABLED;
                        break;
                    }
                }
            } catch (Exception) {
                BatteryTestWriteLog("GetAdaptiveBatteryExtender not found.\n");
            }
            return ABE_var_val;
        }

        /// <summary>
        /// Same scan as GetAdaptiveBatteryExtender, for the Adaptive Battery Optimizer setting.
        /// GetBatteryTest calls it only when the extender returns 0, and both results use the same
        /// meaning for 0 to 2.
        /// </summary>
        public uint GetAdaptiveBatteryOptimizer()
        {
            const string property = "Value";
            const string wmiClass = "HPBIOS_BIOSEnumeration";
            const string filter = "Name='Adaptive Battery Optimizer'";
            const string wmiNamespace = "root\\HP\\InstrumentedBIOS";
            uint ABE_var_val = 0;

            try {
                var wmiResult = Task.Run(async () => await GetWMIPropertyValue(property, wmiClass, wmiNamespace, filter));
                wmiResult.Wait();

                IList<object> data = wmiResult.Result;
                for (int index = 0; index < data.Count; index++)
                {
                    if (data[index].ToString().Contains("*Enable"))
                    {
                        BatteryTestWriteLog("Adaptive Battery Optimizer: " + data[index].ToString() + "\n");
                        ABE_var_val = (int)HP_ADAPTIVE_BATTERY_RESULT.HP_ADAPTIVE_BATTERY_ENABLED;
                        break;
                    }
                    else if (data[index].ToString().Contains("*Disable"))
                    {
                        BatteryTestWriteLog("Adaptive Battery Optimizer: " + data[index].ToString() + "\n");
                        ABE_var_val = (int)HP_ADAPTIVE_BATTERY_RESULT.HP_ADAPTIVE_BATTERY_DISABLED;
                        break;
                    }
                }

            } catch (Exception) {
                BatteryTestWriteLog("GetAdaptiveBatteryOptimizer not found. \n");
            }
            return ABE_var_val;
        }

        /// <summary>
        /// Reads the Adaptive Battery Extender Status setting. It returns 1 for a starred Activated
        /// option, 2 for a starred Not Activated option, and 0 otherwise, including when the query
        /// throws.
        /// </summary>
        public uint GetAdaptiveBatteryExtenderStatus()
        {
            const string property = "Value";
            const string wmiClass = "HPBIOS_BIOSEnumeration";
            const string filter = "Name='Adaptive Battery Extender Status'";
            const string wmiNamespace = "root\\HP\\InstrumentedBIOS";
            uint ABEStatus_var_val = 0;

            try {
                var wmiResult = Task.Run(async () => await GetWMIPropertyValue(property, wmiClass, wmiNamespace, filter));
                wmiResult.Wait();

                IList<object> data = wmiResult.Result;
                for (int index = 0; index < data.Count; index++)
                {
                    // "*Not Activated" does not contain "*Activated", because the asterisk sits
                    // before "Not". The two checks therefore never overlap.
                    if (data[index].ToString().Contains("*Activated"))
                    {
                        BatteryTestWriteLog("Adaptive Battery Extender Status: " + data[index].ToString() + "\n");
                        ABEStatus_var_val = (int)HP_ADAPTIVE_BATTERY_STATUS_RESULT.HP_ADAPTIVE_BATTERY_STATUS_ACTIVATED;
                        break;
                    }
                    else if (data[index].ToString().Contains("*Not Activated"))
                    {
                        BatteryTestWriteLog("Adaptive Battery Extender Status: " + data[index].ToString() + "\n");
                        ABEStatus_var_val = (int)HP_ADAPTIVE_BATTERY_STATUS_RESULT.HP_ADAPTIVE_BATTERY_STATUS_NOT_ACTIVATED;
                        break;
                    }
                }
            } catch (Exception) {
                BatteryTestWriteLog("GetAdaptiveBatteryExtenderStatus not found. \n");
            }

            return ABEStatus_var_val;
        }

        /// <summary>
        /// Same scan for the optimizer's status setting. GetBatteryTest falls back to it only when
        /// the extender status returns 0.
        /// </summary>
        public uint GetAdaptiveBatteryOptimizerStatus()
        {
            const string property = "Value";
            const string wmiClass = "HPBIOS_BIOSEnumeration";
            const string filter = "Name='Adaptive Battery Optimizer Status'";
            const string wmiNamespace = "root\\HP\\InstrumentedBIOS";
            uint ABEStatus_var_val = 0;

            try {
                var wmiResult = Task.Run(async () => await GetWMIPropertyValue(property, wmiClass, wmiNamespace, filter));
                wmiResult.Wait();

                IList<object> data = wmiResult.Result;
                for (int index = 0; index < data.Count; index++)
                {
                    if (data[index].ToString().Contains("*Activated"))
                    {
                        BatteryTestWriteLog("Adaptive Battery Optimizer Status: " + data[index].ToString() + "\n");
                        ABEStatus_var_val = (int)HP_ADAPTIVE_BATTERY_STATUS_RESULT.HP_ADAPTIVE_BATTERY_STATUS_ACTIVATED;
                        break;
                    }
                    else if (data[index].ToString().Contains("*Not Activated"))
                    {
                        BatteryTestWriteLog("Adaptive Battery Optimizer Status: " + data[index].ToString() + "\n");
                        ABEStatus_var_val = (int)HP_ADAPTIVE_BATTERY_STATUS_RESULT.HP_ADAPTIVE_BATTERY_STATUS_NOT_ACTIVATED;
                        break;
                    }
                }

            } catch (Exception) {
                BatteryTestWriteLog("GetAdaptiveBatteryOptimizerStatus not found. \n");
            }
            return ABEStatus_var_val;
        }

        /// <summary>
        /// Maps the starred Battery Health Manager option to a member of the health manager options
        /// enum. The first entry with any known starred option wins, and UNKNOWN (3) is returned
        /// when none is found or the query throws.
        /// </summary>
        public int GetBatteryHealthManager()
        {
            const string property = "Value";
            const string wmiClass = "HPBIOS_BIOSEnumeration";
            const string filter = "Name='Battery Health Manager'";
            const string wmiNamespace = "root\\HP\\InstrumentedBIOS";

            int BHMresult = (int)HP_BAT_HEALTH_MAN_OPTIONS.HP_BAT_HEALTH_MAN_OPTIONS_BAT_UNKNOWN;

            try {
                var wmiResult = Task.Run(async () => await GetWMIPropertyValue(property, wmiClass, wmiNamespace, filter));
                wmiResult.Wait();

                IList<object> data = wmiResult.Result;
                for (var index = 0; index < data.Count; index++)
                {
                    if (data[index].ToString().Contains("*Maximize my battery health"))
                    {
                        BatteryTestWriteLog("Battery Health Manager section was set to " + data[index].ToString() + "\n");
                        // The returned int feeds GetBatteryTest, where values 1 and 2 can skip the
                        // charge test on business notebooks and 0 never does.
                        BHMresult = (int)HP_BAT_HEALTH_MAN_OPTIONS.HP_BAT_HEALTH_MAN_OPTIONS_BAT_MAX_HEALTH;
                        break;
                    }
                    else if (data[index].ToString().Contains("*Let HP manage my battery charging"))
                    {
                        BatteryTestWriteLog("Battery Health Manager section was set to " + data[index].ToString() + "\n");
                        BHMresult = (int)HP_BAT_HEALTH_MAN_OPTIONS.HP_BAT_HEALTH_MAN_OPTIONS_BAT_HP_MAN;
                        break;
                    }
                    else if (data[index].ToString().Contains("*Maximize my battery duration"))
                    {
                        BatteryTestWriteLog("Battery Health Manager section was set to " + data[index].ToString() + "\n");
                        BHMresult = (int)HP_BAT_HEALTH_MAN_OPTIONS.HP_BAT_HEALTH_MAN_OPTIONS_BAT_MAX_DUR;
                        break;
                    }
                }
            } catch (Exception) {
                BatteryTestWriteLog("GetBatteryHealthManager not found. \n");
            }
            return BHMresult;
        }

        /// <summary>
        /// Returns the starred charge limit as a plain number, 100, 80 or 50, or -1. GetBatteryTest
        /// uses 50 and 80 to skip the charge test near the limit, while 100 causes no skip.
        /// </summary>
        public int GetBatteryCareFunction()
        {
            const string property = "Value";
            const string wmiClass = "HPBIOS_BIOSEnumeration";
            const string filter = "Name='Battery Care Function'";
            const string wmiNamespace = "root\\HP\\InstrumentedBIOS";

            int BCFresult = -1;

            try {
                var wmiResult = Task.Run(async () => await GetWMIPropertyValue(property, wmiClass, wmiNamespace, filter));
                wmiResult.Wait();

                IList<object> data = wmiResult.Result;
                // Within each entry the checks run in the order 100, 80, 50, and the loop stops at
                // the first entry holding any of them.
                for (var index = 0; index < data.Count; index++)
                {
                    // Only 100, 80 and 50 are recognised. Any other selected value leaves -1,
                    // which means not supported.
                    if (data[index].ToString().Contains("*100"))
                    {
                        BatteryTestWriteLog("Battery Care Function section was set to 100.\n");
                        BCFresult = 100;
                        break;
                    }
                    else if (data[index].ToString().Contains("*80"))
                    {
                        BatteryTestWriteLog("Battery Care Function section was set to 80.\n");
                        BCFresult = 80;
                        break;
                    }
                    else if (data[index].ToString().Contains("*50"))
                    {
                        BatteryTestWriteLog("Battery Care Function section was set to 50.\n");
                        BCFresult = 50;
                        break;
                    }
                }
            } catch (Exception) {
                BatteryTestWriteLog("GetBatteryCareFunction not found. \n");
            }
            return (int)BCFresult;
        }

        /// <summary>
        /// The value is read as space-separated tokens, and every second token holds one battery's
        /// flag, in battery index order. A flag token containing "00" means false. For example, "A
        /// 00 B 01" with index 1 gives true. The break only leaves the inner loop, so later entries
        /// are still scanned.
        /// </summary>
        public bool GetBatteryLowTemp(int BatteryIndex)
        {
            const string property = "Value";
            const string wmiClass = "HPBIOS_BIOSEnumeration";
            const string filter = "Name='Batt_LTemp'";
            const string wmiNamespace = "root\\HP\\InstrumentedBIOS";

            bool isSupported = false;
            // Tokens are counted across all entries without resetting, so the odd and even pairing
            // carries over from one entry to the next. For example, entries "A 01 B" and "00" make
            // "00" the second flag.
            int outValueCount = 0;
            // The number of flag tokens passed so far, which is also the battery index of the next
            // flag.
            int setValue = 0;
            try {
                var wmiResult = Task.Run(async () => await GetWMIPropertyValue(property, wmiClass, wmiNamespace, filter));
                wmiResult.Wait();

                IList<object> data = wmiResult.Result;
                for (var index = 0; index < data.Count; index++)
                {
                    // Splitting on a single space keeps empty tokens, so a double space adds an
                    // extra token and shifts which tokens count as flags.
                    string[] outValue = data[index].ToString().Split(' ');
                    foreach (string outString in outValue)
                    {
                        outValueCount++;

                        if (outValueCount % 2 == 0)
                        {
                            if (setValue == BatteryIndex)
                            {
                                // Any token containing "00", such as "100", counts as false. Every
                                // other flag token, including an empty one, counts as true.
                                if (outString.Contains("00"))
                                {
                                    isSupported = false;
                                    break;
                                }
                                else
                                {
                                    isSupported = true;
                                    break;
                                }
                            }
                            setValue++;
                        }
                    }
                }
            } catch (Exception)
            {
                BatteryTestWriteLog("GetBatteryLowTemp not found.\n");
            }
            // Returns false when BatteryIndex is never reached, for example index 3 with only two
            // flags, and also after an exception.
            return isSupported;
        }
        /// <summary>
        /// Any ABE value other than 0 or 1 is reported as Disabled. A status value of NOT_FOUND is
        /// reported as "Not Activated".
        /// </summary>
        public string SetAdaptiveBatteryExtenderString(uint ABE, uint ABEStatus)
        {
            // Each doubled backslash in the literals is a single backslash in the result, so ABE 1
            // with status 1 gives Enabled\Activated, and ABE 2 with status 0 gives Disabled\Not
            // Activated.
            string ABEString;
            if (ABE == (int)HP_ADAPTIVE_BATTERY_RESULT.HP_ADAPTIVE_BATTERY_NOT_FOUND)
            {
                // Status is ignored when the setting was not found, so ABE 0 with any status gives
                // Not Supported.
                ABEString = "Not Supported";
            }
            else if (ABE == (int)HP_ADAPTIVE_BATTERY_RESULT.HP_ADAPTIVE_BATTERY_ENABLED)
            {
                if (ABEStatus == (int)HP_ADAPTIVE_BATTERY_STATUS_RESULT.HP_ADAPTIVE_BATTERY_STATUS_ACTIVATED)
                {
                    ABEString = "Enabled\\Activated";
                }
                else
                {
                    ABEString = "Enabled\\Not Activated";
                }
            }
            else
            {
                if (ABEStatus == (int)HP_ADAPTIVE_BATTERY_STATUS_RESULT.HP_ADAPTIVE_BATTERY_STATUS_ACTIVATED)
                {
                    ABEString = "Disabled\\Activated";
                }
                else
                {
                    ABEString = "Disabled\\Not Activated";
                }
            }

            return ABEString;
        }

        /// <summary>
        /// Runs the full battery test for one battery index and fills the three ref structures. It
        /// returns false when either battery info read fails or an exception is thrown. Early exits
        /// for a non-HP battery or bogus data still return true, with the result codes set.
        /// </summary>
        public bool GetBatteryTest(byte byteBatteryIndex, ref HPBatteryResults BatteryResults, ref HPBatteryProperties BatteryProperties, ref HPBatteryVariables BatteryVariables)
        {
            // Becomes the return value only on paths that reach the end of the try or the catch;
            // the early returns inside the try hand back the local success flag directly.
            bool isDataValid = false;
            uint batCountSupported = (int)0;
            ulong Batt_Control = 99;
            ulong ulBatteryChargeControl = Batt_Control;
            string batteryInfo = string.Empty;
            uint ABE, ABEStatus;
            string ABEString;
            int iDetectedBatteryCount = 0;

            try
            {
                // Both flags are read twice. The first readings gate the charge control query and
                // are only logged, while the readings taken after the 10 second wait drive the
                // charge test and are copied into BatteryVariables.
                bool ACPowerOn, ACadapterOK;
                bool HPAPI_Success = true;
                // ParseBatteryData fills these from the battery info XML on each pass. These
                // locals are discarded when the method returns, except for the fields copied into
                // the ref structures.
                BatteryData BatteryData = new BatteryData();
                XmlDocument XMLBatteryInfo = new XmlDocument();
                PowerControl objPowerControl = new PowerControl();
                BatteryFunctionalTest.BatteryInfo BatteryInfo = new BatteryFunctionalTest.BatteryInfo();
                BatteryTestCommandHelper BatteryTestCommandHelper = new BatteryTestCommandHelper();
                BatteryTestDecode BatteryTestDecode = new BatteryTestDecode();
                BatteryFunctionalTest BatteryTestLogic = new BatteryFunctionalTest();

                // These five fields are reset before anything can return. Every exit, including
                // the early label and bogus-data returns, therefore reports these defaults rather
                // than values left in the caller's structure, unless a later step overwrites them.
                BatteryVariables.Batt_LTemp = false;
                BatteryVariables.NonHPBatteryDetection = 0;
                BatteryVariables.RecalledBatteryDetection = 0;
                BatteryVariables.BatteryHealthManagerSetting = (int)HP_BAT_HEALTH_MAN_OPTIONS.HP_BAT_HEALTH_MAN_OPTIONS_BAT_UNKNOWN;
                BatteryVariables.BatteryCareFunctionSetting = -1;

                BatteryTestWriteLog("==================================================================\n");
                BatteryTestWriteLog("UWP BatteryTest - Version 1.17.3.0 \n");
                // This must run before the family checks below, because it sets the static
                // FamilyType and SystemID that they depend on.
                GetSMBIOSInformation();


                // If the call throws, iDetectedBatteryCount stays 0, and that value is still
                // passed as the battery count to the test logic and copied into BatteryVariables.
                try {
                    Task<int> batDetected = Task.Run(async () => await GetBatteriesDetectedAsync());
                    batDetected.Wait();
                    iDetectedBatteryCount = batDetected.Result;
                }
                catch (Exception) {
                    BatteryTestWriteLog("GetBatteriesDetectedAsync() threw an exception\n");
                }
                BatteryTestWriteLog("DetectedBatteryCount: " + iDetectedBatteryCount.ToString() + "\n");

                // Set before any early return, so the caller can tell which battery a result
                // belongs to even when the test stops at a bogus-data check.
                BatteryResults.deviceInstance = byteBatteryIndex;
                BatteryTestWriteLog("BatteryIndex: " + byteBatteryIndex.ToString() + "\n");

                // Only logged and copied into SystemBatterySupport at the end; no decision in this
                // method uses it.
                batCountSupported = GetSupportedBatteryCount();
                BatteryTestWriteLog("batCountSupported = " + batCountSupported.ToString() + "\n");

                // The Battery Health Manager setting is read only on business notebooks. Battery
                // Care and the low-temperature flag are read on both notebook families and on the
                // systems IsPerseusCPC matches. On all other systems the defaults set above stay
                // in place: UNKNOWN, -1 and false.
                if (FamilyType == (int)HP_SMBIOS_FAMILY.HP_FAMILY_BUSINESS_NB)
                {
                    BatteryVariables.BatteryHealthManagerSetting = GetBatteryHealthManager();
                    BatteryVariables.BatteryCareFunctionSetting = GetBatteryCareFunction();
                    // The byte index widens to int to select this battery's flag. The flag later
                    // reaches only the functional test logic, not the charge test logic.
                    BatteryVariables.Batt_LTemp = GetBatteryLowTemp(byteBatteryIndex);
                }
                else if ((FamilyType == (int)HP_SMBIOS_FAMILY.HP_FAMILY_CONSUMER_NB) || (IsPerseusCPC(SystemID)))
                {
                    // Consumer notebooks and the IsPerseusCPC systems do not read the health
                    // manager setting. It stays UNKNOWN for them, so the health manager skips
                    // below never apply.
                    BatteryVariables.BatteryCareFunctionSetting = GetBatteryCareFunction();
                    BatteryVariables.Batt_LTemp = GetBatteryLowTemp(byteBatteryIndex);
                }

                // Extender settings are tried first. The Optimizer settings are read only when the
                // Extender returns NOT_FOUND (0).
                ABE = GetAdaptiveBatteryExtender();

                if (ABE == (int)HP_ADAPTIVE_BATTERY_RESULT.HP_ADAPTIVE_BATTERY_NOT_FOUND)
                {
                    ABE = GetAdaptiveBatteryOptimizer();
                }

                // The status fallback is decided separately from the setting fallback, so an
                // extender setting can be combined with the optimizer status when only the
                // extender status is missing.
                ABEStatus = GetAdaptiveBatteryExtenderStatus();
                if (ABEStatus == (int)HP_ADAPTIVE_BATTERY_STATUS_RESULT.HP_ADAPTIVE_BATTERY_STATUS_NOT_FOUND)
                {
                    ABEStatus = GetAdaptiveBatteryOptimizerStatus();
                }

                // Computed once from the values above and stored at the end; it plays no part in
                // the pass or fail decision.
                ABEString = SetAdaptiveBatteryExtenderString(ABE, ABEStatus);

                // This first AC reading only decides whether charge control support is queried
                // further down.
                ACPowerOn = BatteryTestCommandHelper.GetACPowerStatus();
                BatteryTestWriteLog("ACPowerOn: " + (ACPowerOn ? "TRUE" : "FALSE") + "\n");

                // Passed by ref to GetSmartAdapterStatus and logged afterwards. It shows 99 if the
                // call leaves it unchanged, and the same variable is passed again on the second
                // read.
                ulong changeCounter = 99;
                ACadapterOK = BatteryTestCommandHelper.GetSmartAdapterStatus(ref changeCounter);
                BatteryTestWriteLog("ACadapterOK: " + (ACadapterOK ? "TRUE" : "FALSE") + "\n");

                BatteryTestWriteLog("SmartAdapterStatus: " + changeCounter.ToString() + "\n");

                // batteryInfo receives the battery information as XML text. A false result ends
                // the test with false before any result field except deviceInstance has been
                // written.
                if (objPowerControl.GetBatteryInfo(byteBatteryIndex, ref batteryInfo))
                {
                    XMLBatteryInfo = new XmlDocument();
                    // A null resolver stops the XML parser from resolving external entities or
                    // DTDs named in the returned battery info.
                    XMLBatteryInfo.XmlResolver = null;
                    // LoadXml throws on malformed text, and that exception ends in the outer
                    // catch, which returns false.
                    XMLBatteryInfo.LoadXml(batteryInfo);

                    BatteryTestWriteLog("GetBatteryInfo first pass retrieved successfully.\n");
                }
                else
                {
                    BatteryTestWriteLog("1. GetBatteryInfo Failed, exiting...\n");
                    HPAPI_Success = false;
                    return HPAPI_Success;
                }
                // ParseBatteryData fills both structures from the XML. The label, voltage,
                // capacity and temperature checks below read only these parsed values.
                BatteryTestCommandHelper.ParseBatteryData(XMLBatteryInfo, ref BatteryData, ref BatteryInfo);

                // A match only on these two label substrings marks the battery as non-HP. It
                // returns early with 0xFF in every result field and still counts as success.
                BatteryVariables.NonHPBatteryDetection = NonHPBatteryDetection(BatteryData.CTLabel);

                if (BatteryVariables.NonHPBatteryDetection == 1)
                {
                    BatteryTestWriteLog("Battery has been determined to be NON-HP.\n");
                    BatteryData.TestResult = 0xFF;
                    BatteryResults.uiOverallTestResult = 0xFF;
                    BatteryResults.uiLogicTestResult = 0xFF;
                    BatteryResults.uiChargeTestResult = 0xFF;
                    HPAPI_Success = true;
                    return HPAPI_Success;
                }

                // TestResult 96 skips the bogus-data checks and leaves Present unset, so the later
                // per-battery analysis block that depends on Present is never run for it.
                if (BatteryData.TestResult != 96)
                {
                    // Accepted design voltages fall into four bands, from 3560–3850 mV up to
                    // 14240–15440 mV. For example, 11100 mV passes and 9000 mV does not. Anything
                    // outside all four bands is reported as result 144, the same code used for
                    // zero design capacity and for a temperature above 200.
                    if (((BatteryInfo.DesignVoltage >= 14240 && BatteryInfo.DesignVoltage <= 15440) ||
                        (BatteryInfo.DesignVoltage >= 10680 && BatteryInfo.DesignVoltage <= 11580) ||
                        (BatteryInfo.DesignVoltage >= 7120 && BatteryInfo.DesignVoltage <= 7720) ||
                        (BatteryInfo.DesignVoltage >= 3560 && BatteryInfo.DesignVoltage <= 3850)) == false)
                    {
                        BatteryTestWriteLog("Battery at Index " + byteBatteryIndex.ToString() + " failed Bogus data check due to invalid design voltages.\n");
                        BatteryData.TestResult = 144;
                        BatteryResults.uiOverallTestResult = 144;
                        BatteryResults.uiLogicTestResult = 144;
                        BatteryResults.uiChargeTestResult = 0xFF;
                        HPAPI_Success = true;
                        return HPAPI_Success;
                    }
                    else if (BatteryInfo.DesignCapacity == 0)
                    {
                        BatteryTestWriteLog("Battery at Index " + byteBatteryIndex.ToString() + " failed Bogus data check due to Design Capacity equals 0.\n");
                        BatteryData.TestResult = 144;
                        BatteryResults.uiOverallTestResult = 144;
                        BatteryResults.uiLogicTestResult = 144;
                        BatteryResults.uiChargeTestResult = 0xFF;
                        HPAPI_Success = true;
                        return HPAPI_Success;
                    }
                    else if (BatteryInfo.Temperature > 200)
                    {
                        // The limit is strict, so exactly 200 passes and 201 fails.
                        BatteryTestWriteLog("Battery at Index " + byteBatteryIndex.ToString() + " failed Bogus data check due to temperature reading greater than 200 degrees celsius.\n");
                        BatteryData.TestResult = 144;
                        BatteryResults.uiOverallTestResult = 144;
                        BatteryResults.uiLogicTestResult = 144;
                        BatteryResults.uiChargeTestResult = 0xFF;
                        HPAPI_Success = true;
                        return HPAPI_Success;
                    }
                    else
                    {
                        BatteryTestWriteLog("Battery at Index " + byteBatteryIndex.ToString() + " passed bogus data validation\n");
                    }
                    BatteryTestWriteLog("Battery at Index " + byteBatteryIndex.ToString() + " is present\n");
                    // Present is set only after all three checks pass, and the per-battery
                    // analysis on the second pass requires it.
                    BatteryData.Present = true;
                }
                // Reached once the first pass has either passed the checks or skipped them.
                // Failures from here on come only from the second read or from exceptions.
                HPAPI_Success = true;

                // This defaults to NotSupported, so on battery power, or when the query throws,
                // the BatteryCharge check below falls back to testing whether Current is positive.
                BatteryTestCommandHelper.ChargeControlSupported = ChargeControlSupport.NotSupported;
                // Charge control support is queried only on AC power, using the first AC reading.
                if (ACPowerOn)
                {
                    try
                    {
                        // The out value lands in ulBatteryChargeControl, but only the returned
                        // support state is kept. A throw leaves the NotSupported value set just
                        // above.
                        BatteryTestCommandHelper.ChargeControlSupported = BatteryTestCommandHelper.GetChargeControlStatus(out ulBatteryChargeControl);
                    }
                    catch (Exception)
                    {
                        BatteryTestWriteLog("GetChargeControlStatus(out ulBatteryChargeControl) threw an exception\n");
                    }
                }

                // The wait gives power state and battery readings time to settle after charge
                // control was queried. AC and the adapter are then read again, so the charge test
                // uses the post-wait values.
                Task.Delay(TimeSpan.FromSeconds(10)).Wait();

                // These post-wait values replace the first readings for the charge test, the skip
                // messages below and the copies in BatteryVariables.
                ACPowerOn = BatteryTestCommandHelper.GetACPowerStatus();
                BatteryTestWriteLog("Get After 10s ACPowerOn: " + (ACPowerOn ? "TRUE" : "FALSE") + "\n");

                ACadapterOK = BatteryTestCommandHelper.GetSmartAdapterStatus(ref changeCounter);
                BatteryTestWriteLog("Get After 10s ACadapterOK: " + (ACadapterOK ? "TRUE" : "FALSE") + "\n");

                // The second read overwrites BatteryData and BatteryInfo but keeps the Present
                // flag from the first pass. All reported properties come from this second read.
                if (objPowerControl.GetBatteryInfo(byteBatteryIndex, ref batteryInfo))
                {
                    XMLBatteryInfo = new XmlDocument();
                    XMLBatteryInfo.XmlResolver = null;
                    XMLBatteryInfo.LoadXml(batteryInfo);

                    BatteryTestWriteLog("GetBatteryInfo Second pass retrieved successfully.\n");
                    BatteryTestCommandHelper.ParseBatteryData(XMLBatteryInfo, ref BatteryData, ref BatteryInfo);

                    // BatteryProperties is written only here, so every return before this point
                    // leaves the caller's BatteryProperties as it was passed in.
                    BatteryProperties.DesignCapacity = BatteryInfo.DesignCapacity;
                    BatteryProperties.FullChargeCapacity = BatteryInfo.FullChargeCapacity;
                    BatteryProperties.RemainingCapacity = BatteryData.RemainingCapacity;
                    BatteryProperties.MaxError = BatteryInfo.MaxError;
                    BatteryProperties.CycleCount = BatteryInfo.CycleCount;
                    BatteryProperties.Temperature = BatteryInfo.Temperature;
                    BatteryProperties.Voltage = BatteryInfo.Voltage;
                    BatteryProperties.Current = BatteryInfo.Current;
                    BatteryProperties.DesignVoltage = BatteryInfo.DesignVoltage;
                    BatteryProperties.StatusWord = BatteryInfo.StatusWord;
                    BatteryProperties.CellVoltage1 = BatteryInfo.CellVoltage1;
                    BatteryProperties.CellVoltage2 = BatteryInfo.CellVoltage2;
                    BatteryProperties.CellVoltage3 = BatteryInfo.CellVoltage3;
                    BatteryProperties.CellVoltage4 = BatteryInfo.CellVoltage4;
                    BatteryProperties.Manufacturer = BatteryData.Manufacturer;
                    BatteryProperties.SerialNumber = BatteryData.SerialNumber;
                    BatteryProperties.CTLabel = BatteryData.CTLabel;

                    BatteryTestWriteLog("Battery Parameters: \n");
                    BatteryTestWriteLog("DesignCapacity: " + BatteryProperties.DesignCapacity.ToString() + "[mV]\n");
                    BatteryTestWriteLog("FullChargeCapacity: " + BatteryProperties.FullChargeCapacity.ToString() + "[mV]\n");
                    BatteryTestWriteLog("RemainingCapacity: " + BatteryProperties.RemainingCapacity.ToString() + "[mV]\n");
                    BatteryTestWriteLog("CycleCount: " + BatteryProperties.CycleCount.ToString() + "\n");
                    BatteryTestWriteLog("Temperature: " + BatteryProperties.Temperature.ToString() + " degrees celsius\n");
                    BatteryTestWriteLog("Voltage: " + BatteryProperties.Voltage.ToString() + "[mV]\n");
                    BatteryTestWriteLog("Current: " + BatteryProperties.Current.ToString() + "[mA]\n");
                    BatteryTestWriteLog("DesignVoltage: " + BatteryProperties.DesignVoltage.ToString() + "[mV]\n");
                    BatteryTestWriteLog("StatusWord: " + BatteryProperties.StatusWord.ToString() + "\n");
                    BatteryTestWriteLog("CellVoltage1: " + BatteryProperties.CellVoltage1.ToString() + "[mV]\n");
                    BatteryTestWriteLog("CellVoltage2: " + BatteryProperties.CellVoltage2.ToString() + "[mV]\n");
                    BatteryTestWriteLog("CellVoltage3: " + BatteryProperties.CellVoltage3.ToString() + "[mV]\n");
                    BatteryTestWriteLog("CellVoltage4: " + BatteryProperties.CellVoltage4.ToString() + "[mV]\n");
                    BatteryTestWriteLog("Manufacturer: " + BatteryProperties.Manufacturer + "\n");
                    BatteryTestWriteLog("SerialNumber: " + BatteryProperties.SerialNumber + "\n");
                    BatteryTestWriteLog("CTLabel: " + BatteryProperties.CTLabel + "\n");
                    // If FullChargeCapacity is 0 the percentage is logged as N/A instead of being
                    // computed.
                    BatteryTestWriteLog("Current Battery Charge Percentage: " + (BatteryInfo.FullChargeCapacity == 0 ? "N/A" : ((BatteryData.RemainingCapacity * 100) / BatteryInfo.FullChargeCapacity).ToString()) + "%\n");

                    // When Present is false, this whole analysis is skipped: the three result
                    // codes are not assigned, and the summary below logs whatever BatteryResults
                    // held on entry.
                    if (BatteryData.Present)
                    {
                        // The second read can report a zero full charge capacity even when the
                        // first pass passed, and every percentage below divides by it, so this
                        // exit must come first. It reports 144, like the other bogus-data exits.
                        if (BatteryInfo.FullChargeCapacity == 0)
                        {
                            BatteryTestWriteLog("Battery at Index " + byteBatteryIndex.ToString() + " failed Bogus data check due to Full Charge Capacity equals 0.\n");
                            BatteryData.TestResult = 144;
                            BatteryResults.uiOverallTestResult = 144;
                            BatteryResults.uiLogicTestResult = 144;
                            BatteryResults.uiChargeTestResult = 0xFF;
                            HPAPI_Success = true;
                            return HPAPI_Success;
                        }
                        // These three decoded values depend only on the manufacturer string from
                        // the second read. They are copied into BatteryVariables at the end and
                        // passed to none of the test logic calls.
                        BatteryData.WarrantyLength = BatteryTestDecode.GetBatteryWarrantyLength(BatteryData.Manufacturer);
                        BatteryData.CalibrationType = BatteryTestDecode.GetBatteryCalibrationType(BatteryData.Manufacturer);
                        BatteryData.DesignCycleCount = BatteryTestDecode.GetBatteryDesignCycleCount(BatteryData.Manufacturer);

                        // StatusWord bit 12 (value 4096) is taken as the temperature alarm, and
                        // bit 5 (value 32) below as the fully charged flag.
                        BatteryData.TempAlarm = (BatteryInfo.StatusWord & 4096) == 4096;

                        // Starts true and is cleared by either condition below. For example, 46
                        // degrees with no alarm bit gives false, while 45 degrees gives true.
                        BatteryData.ChargeTempOk = true;
                        // Charging is judged unsafe above 45 degrees or when the alarm bit is set.
                        if ((BatteryInfo.Temperature > 45) || BatteryData.TempAlarm)
                        {
                            BatteryData.ChargeTempOk = false;
                        }

                        // Supported always counts as charging, NotSupported counts only when
                        // Current is positive, and Failed never does. For example, NotSupported
                        // with 500 mA gives true and with 0 mA gives false.
                        BatteryData.BatteryCharge = false;
                        if (BatteryTestCommandHelper.ChargeControlSupported == ChargeControlSupport.Supported ||
                            (BatteryTestCommandHelper.ChargeControlSupported == ChargeControlSupport.NotSupported && BatteryInfo.Current > 0))
                        {
                            BatteryData.BatteryCharge = true;
                        }

                        BatteryData.FullChargeStatus = false;
                        if ((BatteryInfo.StatusWord & 32) == 32)
                        {
                            BatteryData.FullChargeStatus = true;
                        }

                        // Wear level is an integer percentage of design capacity. For example,
                        // FullCharge 4200 against Design 5000 gives 84. Values above 100 are
                        // clamped. DesignCapacity cannot be 0 here, because the bogus-data check
                        // above returns on 0 whenever that check runs.
                        BatteryData.ChargeCapacity = (ushort)(100 * BatteryInfo.FullChargeCapacity / BatteryInfo.DesignCapacity); //battery wear level
                        if (BatteryData.ChargeCapacity > 100)
                        {
                            BatteryData.ChargeCapacity = 100;
                        }

                        BatteryData.FullCharge = false;
                        // Integer division means 99.9% truncates to 99, so FullCharge needs at
                        // least 100% of full charge capacity. For example, 4200 remaining of 4200
                        // gives 100 and counts as full; 4199 of 4200 gives 99 and does not.
                        if (((BatteryData.RemainingCapacity * 100) / BatteryInfo.FullChargeCapacity) > 99)
                        {
                            BatteryData.FullCharge = true;
                        }

                        // Both flags are cleared first, so only
                        // BatteryCheckDeepDischargeAndLowVoltage, which receives the data by ref,
                        // can set them for this pass.
                        BatteryData.DeepDischarge = false;
                        BatteryData.LowVoltageDisable = false;
                        BatteryTestDecode.BatteryCheckDeepDischargeAndLowVoltage(ref BatteryData, ref BatteryInfo);

                        BatteryData.ChargeTest = false;
                        // The charge test runs only if every one of these conditions holds. The
                        // else branches below log just the first condition that failed, checked in
                        // the same order as here.
                        if ((ACPowerOn == true) && BatteryData.BatteryCharge && BatteryData.ChargeTempOk && (BatteryData.FullChargeStatus == false) && (((BatteryData.RemainingCapacity * 100) / BatteryInfo.FullChargeCapacity) < 90) && (ACadapterOK == true) && (BatteryData.DeepDischarge == false) && (BatteryData.LowVoltageDisable == false))
                        {
                            // For example, AC on, BatteryCharge true, 30 degrees, status bit 5
                            // clear, 60% charge, adapter OK and no deep discharge or low voltage
                            // enables the test. The family-specific checks below can still clear
                            // it.
                            BatteryData.ChargeTest = true;
                            // The battery care skips apply to the same systems for which
                            // GetBatteryCareFunction was read above; -1 means the setting was not
                            // read or not recognised.
                            if (FamilyType == (int)HP_SMBIOS_FAMILY.HP_FAMILY_CONSUMER_NB || FamilyType == (int)HP_SMBIOS_FAMILY.HP_FAMILY_BUSINESS_NB || IsPerseusCPC(SystemID))
                            {
                                if (BatteryVariables.BatteryCareFunctionSetting != -1)
                                {
                                    // With Battery Care set to 50 and no current flowing, a charge
                                    // at or above 46% is treated as already held at the limit, so
                                    // the charge test is skipped. For example, 47% with 0 mA is
                                    // skipped, while 47% with 500 mA is still tested.
                                    if (BatteryVariables.BatteryCareFunctionSetting == (int)50 && BatteryInfo.Current == 0 && ((BatteryData.RemainingCapacity * 100) / BatteryInfo.FullChargeCapacity) >= (int)46)
                                    {
                                        BatteryData.ChargeTest = false;
                                        BatteryTestWriteLog("Will not check battery charging because the Current is 0 and battery is greater than or equal to the 46%~50% range. Battery Care Function is enabled to 50%.\n");
                                    }
                                    else if (BatteryVariables.BatteryCareFunctionSetting == (int)80 && BatteryInfo.Current == 0 && ((BatteryData.RemainingCapacity * 100) / BatteryInfo.FullChargeCapacity) >= (int)76)
                                    {
                                        // The 80 setting works like the 50 setting with a 76%
                                        // threshold. For example, 77% with 0 mA is skipped, while
                                        // 75% with 0 mA is still tested.
                                        BatteryData.ChargeTest = false;
                                        BatteryTestWriteLog("Will not check battery charging because the Current is 0 and battery is greater than or equal to the 76%~80% range. Battery Care Function is enabled to 80%.\n");
                                    }
                                }
                            }

                            // A setting of 0, the duration option, never skips the test here,
                            // since only 1 and 2 are tested.
                            if ((FamilyType == (int)HP_SMBIOS_FAMILY.HP_FAMILY_BUSINESS_NB) && (BatteryVariables.BatteryHealthManagerSetting != (int)HP_BAT_HEALTH_MAN_OPTIONS.HP_BAT_HEALTH_MAN_OPTIONS_BAT_UNKNOWN))
                            {
                                // Setting 1 is HP_MAN and 2 is MAX_HEALTH in
                                // HP_BAT_HEALTH_MAN_OPTIONS. Both skip the charge test when no
                                // current flows and the charge is at or above 75%.
                                if (BatteryVariables.BatteryHealthManagerSetting == (int)1 && BatteryInfo.Current == 0 && ((BatteryData.RemainingCapacity * 100) / BatteryInfo.FullChargeCapacity) >= (int)75)
                                {
                                    BatteryData.ChargeTest = false;
                                    BatteryTestWriteLog("Will not check battery charging because the Current is 0[mA] and battery is greater than or equal to the 75%~80% range. Battery Health Management is enabled to \"Let HP manage my battery charging\".\n");
                                }
                                else if (BatteryVariables.BatteryHealthManagerSetting == (int)2 && BatteryInfo.Current == 0 && ((BatteryData.RemainingCapacity * 100) / BatteryInfo.FullChargeCapacity) >= (int)75)
                                {
                                    BatteryData.ChargeTest = false;
                                    BatteryTestWriteLog("Will not check battery charging because the Current is 0 and battery is greater than or equal to the 75%~80% range. Battery Health Management is enabled to \"Maximize my battery health\".\n");
                                }
                            }

                            // On these systems, battery indexes 1 and 2 never get a charge test.
                            // This runs after the other charge-test checks, so it overrides them.
                            if (IsPerseusCPC(SystemID) && ((byteBatteryIndex == 1) || (byteBatteryIndex == 2)))
                            {
                                BatteryTestWriteLog("Perseus PC Detected therefore will not enable charge test for external batteries.\n");
                                BatteryData.ChargeTest = false;
                            }
                        }
                        else if (ACPowerOn == false)
                        {
                            // Logged alone even when other conditions also failed, because AC
                            // power is tested first.
                            BatteryTestWriteLog("Will not check battery charging since AC Power is not ON\n");
                        }
                        else
                        {
                            if (BatteryData.BatteryCharge == false)
                            {
                                // BatteryCharge is false both for a Failed support state and for
                                // NotSupported with no positive current.
                                BatteryTestWriteLog("Will not check battery charging since the BatteryCharge variable is FALSE\n");
                            }

                            else if (BatteryData.ChargeTempOk == false)
                            {
                                BatteryTestWriteLog("Will not check battery charging since the TempCharge variable is FALSE\n");
                            }

                            else if (BatteryData.FullChargeStatus == true)
                            {
                                BatteryTestWriteLog("Will not check battery charging since the FullChargeStatus variable is TRUE\n");
                            }

                            else if (((BatteryData.RemainingCapacity * 100) / BatteryInfo.FullChargeCapacity) >= 90)
                            {
                                // This is the reverse of the < 90 test above, so exactly 90% lands
                                // here; for example, 450 remaining of 500 gives 90.
                                BatteryTestWriteLog("Will not check battery charging since the remaining capacity is bigger than 90%\n");
                            }
                            else if (ACadapterOK == false)
                            {
                                // Reached only when every earlier condition passed; the adapter
                                // flag comes from the post-wait reading.
                                BatteryTestWriteLog("Will not check battery charging since AC Adapter is not OK\n");
                            }
                            else if (BatteryData.DeepDischarge == true)
                            {
                                BatteryTestWriteLog("Will not check battery charging since the DeepDischarge variable is TRUE\n");
                            }
                            else if (BatteryData.LowVoltageDisable == true)
                            {
                                BatteryTestWriteLog("Will not check battery charging since the LowVoltageDisable variable is TRUE\n");
                            }
                        }

                        // A requested charge test cannot be trusted when the charge control query
                        // reported Failed, so the result is forced to 149 and no test logic runs.
                        if (BatteryData.ChargeTest && BatteryTestCommandHelper.ChargeControlSupported == ChargeControlSupport.Failed)
                        {
                            BatteryTestWriteLog("The ChargeTest is set but the ChargeControl Support Failed. \n");
                            BatteryData.TestResult = 149;
                            BatteryResults.uiOverallTestResult = 149;
                            BatteryResults.uiLogicTestResult = 149;
                            BatteryResults.uiChargeTestResult = 0xFF;
                            HPAPI_Success = true;
                        }
                        else
                        {
                            if (BatteryData.ChargeTest == true)
                            {
                                BatteryTestWriteLog("Battery " + byteBatteryIndex.ToString() + "  Executing Battery Logical State Test. \n");
                                // The logic result comes from the functional test with ChargeTest
                                // passed as false. The overall result below runs the same function
                                // with the real ChargeTest value, so the two can differ.
                                BatteryResults.uiLogicTestResult = BatteryTestLogic.HpBatteryFunctionalTestLogic(BatteryInfo, ACPowerOn, BatteryData.ChargeCapacity, false, BatteryData.BatteryCharge, BatteryData.ChargeTempOk, BatteryData.DeepDischarge, BatteryData.FullCharge, BatteryData.LowVoltageDisable, BatteryVariables.Batt_LTemp, (ushort)iDetectedBatteryCount);
                                
                                BatteryTestWriteLog("Battery " + byteBatteryIndex.ToString() + "  Executing Battery Charge State Test. \n");
                                // The charge test logic gets the real ChargeTest, which is true
                                // here, but takes neither the low-voltage flag nor the
                                // low-temperature flag.
                                BatteryResults.uiChargeTestResult = BatteryTestLogic.HpBatteryChargeTestLogic(BatteryInfo, ACPowerOn, BatteryData.ChargeCapacity, BatteryData.ChargeTest, BatteryData.BatteryCharge, BatteryData.ChargeTempOk, BatteryData.DeepDischarge, BatteryData.FullCharge, (ushort)iDetectedBatteryCount);

                                BatteryTestWriteLog("Battery " + byteBatteryIndex.ToString() + "  Executing Battery Combined Test to get overall result. \n");
                                // This overall result, not the logic result above, is what
                                // TestResult and uiOverallTestResult carry back to the caller.
                                BatteryData.TestResult = BatteryTestLogic.HpBatteryFunctionalTestLogic(BatteryInfo, ACPowerOn, BatteryData.ChargeCapacity, BatteryData.ChargeTest, BatteryData.BatteryCharge, BatteryData.ChargeTempOk, BatteryData.DeepDischarge, BatteryData.FullCharge, BatteryData.LowVoltageDisable, BatteryVariables.Batt_LTemp, (ushort)iDetectedBatteryCount);
                                BatteryResults.uiOverallTestResult = BatteryData.TestResult;
                            }
                            else
                            {
                                BatteryTestWriteLog("Battery " + byteBatteryIndex.ToString() + "  Charge not detected, Executing Battery Test without Charge State Test.\n");
                                // Same call as the overall test in the other branch. ChargeTest is
                                // false here, whatever the reason it was not set.
                                BatteryData.TestResult = BatteryTestLogic.HpBatteryFunctionalTestLogic(BatteryInfo, ACPowerOn, BatteryData.ChargeCapacity, BatteryData.ChargeTest, BatteryData.BatteryCharge, BatteryData.ChargeTempOk, BatteryData.DeepDischarge, BatteryData.FullCharge, BatteryData.LowVoltageDisable, BatteryVariables.Batt_LTemp, (ushort)iDetectedBatteryCount);
                                BatteryResults.uiOverallTestResult = BatteryData.TestResult;
                                
                                // Without a charge test, the logic result mirrors the overall
                                // result, and 0xFF marks the charge result as not run.
                                BatteryResults.uiLogicTestResult = BatteryData.TestResult;
                                BatteryResults.uiChargeTestResult = 0xFF;
                            }
                        }
                    }
                }

                else
                {
                    // A failed second read returns false with BatteryProperties and the result
                    // codes untouched, though the BatteryVariables defaults and the settings read
                    // above are already written.
                    HPAPI_Success = false;
                    BatteryTestWriteLog("2. GetBatteryInfo Failed, exiting...\n");
                    return HPAPI_Success;
                }

                // This summary and everything below run on each path that did not return early: a
                // finished test, the 149 case and the case where Present is false.
                BatteryTestWriteLog("Battery Test Results: \n");
                BatteryTestWriteLog("  **uiOverallTestResult: " + ((int)BatteryResults.uiOverallTestResult).ToString() + "\n");
                BatteryTestWriteLog("  **uiLogicTestResult: " + ((int)BatteryResults.uiLogicTestResult).ToString() + "\n");
                BatteryTestWriteLog("  **uiChargeTestResult: " + ((int)BatteryResults.uiChargeTestResult).ToString() + "\n");

                // These copies come from the second pass and the post-wait AC and adapter
                // readings, so they describe the same data the result codes were computed from.
                BatteryVariables.BatteryIndex = byteBatteryIndex;
                BatteryVariables.WarrantyLength = BatteryData.WarrantyLength;
                BatteryVariables.CalibrationType = BatteryData.CalibrationType;
                BatteryVariables.ChargeControlSupported = BatteryTestCommandHelper.ChargeControlSupported;
                BatteryVariables.ChargeTempOk = BatteryData.ChargeTempOk;
                BatteryVariables.ChargeTest = BatteryData.ChargeTest;
                BatteryVariables.ChargeCapacity = BatteryData.ChargeCapacity;
                BatteryVariables.TempAlarm = BatteryData.TempAlarm;
                BatteryVariables.DeepDischarge = BatteryData.DeepDischarge;
                BatteryVariables.FullCharge = BatteryData.FullCharge;
                BatteryVariables.FullChargeStatus = BatteryData.FullChargeStatus;
                BatteryVariables.ACAdapterOK = ACadapterOK;
                BatteryVariables.BatteryCharge = BatteryData.BatteryCharge;
                BatteryVariables.DesignCycleCount = BatteryData.DesignCycleCount;
                BatteryVariables.LowVoltageDisable = BatteryData.LowVoltageDisable;
                // Stored under the optimizer field name, whichever setting supplied the string.
                BatteryVariables.AdaptiveBatteryOptimizer = ABEString;
                BatteryVariables.ACPowerOn = ACPowerOn;
                BatteryVariables.BatteryCount = (ushort)iDetectedBatteryCount;
                BatteryVariables.SystemBatterySupport = batCountSupported;

                BatteryTestWriteLog("Battery Debug Variables: \n");
                BatteryTestWriteLog("BatteryIndex: " + BatteryVariables.BatteryIndex.ToString() + "\n");
                BatteryTestWriteLog("WarrantyLength: " + BatteryVariables.WarrantyLength.ToString() + "\n");
                BatteryTestWriteLog("CalibrationType: " + BatteryVariables.CalibrationType.ToString() + "\n");
                BatteryTestWriteLog("ChargeControlSupported: " + ((int)BatteryVariables.ChargeControlSupported).ToString() + "\n");
                BatteryTestWriteLog("ChargeTempOk: " + (BatteryVariables.ChargeTempOk ? "TRUE" : "FALSE") + "\n");
                BatteryTestWriteLog("ChargeTest: " + (BatteryVariables.ChargeTest ? "TRUE" : "FALSE") + "\n");
                BatteryTestWriteLog("ChargeCapacity: " + BatteryVariables.ChargeCapacity.ToString() + "\n");
                BatteryTestWriteLog("TempAlarm: " + (BatteryVariables.TempAlarm ? "TRUE" : "FALSE") + "\n");
                BatteryTestWriteLog("DeepDischarge: " + (BatteryVariables.DeepDischarge ? "TRUE" : "FALSE") + "\n");
                BatteryTestWriteLog("FullCharge: " + (BatteryVariables.FullCharge ? "TRUE" : "FALSE") + "\n");
                BatteryTestWriteLog("FullChargeStatus: " + (BatteryVariables.FullChargeStatus ? "TRUE" : "FALSE") + "\n");
                BatteryTestWriteLog("ACAdapterOK: " + (BatteryVariables.ACAdapterOK ? "TRUE" : "FALSE") + "\n");
                BatteryTestWriteLog("BatteryCharge: " + (BatteryVariables.BatteryCharge ? "TRUE" : "FALSE") + "\n");
                BatteryTestWriteLog("DesignCycleCount: " + BatteryVariables.DesignCycleCount.ToString() + "\n");
                BatteryTestWriteLog("LowVoltageDiable: " + BatteryVariables.LowVoltageDisable.ToString() + "\n");
                BatteryTestWriteLog("AdaptiveBatteryOptimizer: " + BatteryVariables.AdaptiveBatteryOptimizer + "\n");
                BatteryTestWriteLog("ACPowerOn: " + (BatteryVariables.ACPowerOn ? "TRUE" : "FALSE") + "\n");
                BatteryTestWriteLog("BatteryCount: " + BatteryVariables.BatteryCount.ToString() + "\n");
                BatteryTestWriteLog("SystemBatterySupport: " + BatteryVariables.SystemBatterySupport.ToString() + "\n");
                BatteryTestWriteLog("Batt_Ltemp: " + BatteryVariables.Batt_LTemp.ToString() + "\n");
                BatteryTestWriteLog("Non-HP Battery Status: " + BatteryVariables.NonHPBatteryDetection.ToString() + "\n");
                BatteryTestWriteLog("Recalled Battery Status: " + BatteryVariables.RecalledBatteryDetection.ToString() + "\n");

                //BatteryHealthManagerSetting
                if (BatteryVariables.BatteryHealthManagerSetting == (int)HP_BAT_HEALTH_MAN_OPTIONS.HP_BAT_HEALTH_MAN_OPTIONS_BAT_MAX_DUR)
                {
                    // Values 0, 1 and 2 print their option. UNKNOWN (3), the default on systems
                    // where the setting is not read, reaches the final else and prints as Not
                    // Supported.
                    BatteryTestWriteLog("Battery Health Manager Setting: " + BatteryVariables.BatteryHealthManagerSetting.ToString() + "- Maximize My Battery Duration.\n");
                }
                else if (BatteryVariables.BatteryHealthManagerSetting == (int)HP_BAT_HEALTH_MAN_OPTIONS.HP_BAT_HEALTH_MAN_OPTIONS_BAT_HP_MAN)
                {
                    BatteryTestWriteLog("Battery Health Manager Setting: " + BatteryVariables.BatteryHealthManagerSetting.ToString() + "- Let HP Manage My Battery Charging.\n");
                }
                else if (BatteryVariables.BatteryHealthManagerSetting == (int)HP_BAT_HEALTH_MAN_OPTIONS.HP_BAT_HEALTH_MAN_OPTIONS_BAT_MAX_HEALTH)
                {
                    BatteryTestWriteLog("Battery Health Manager Setting: " + BatteryVariables.BatteryHealthManagerSetting.ToString() + "- Maximize My Battery Health.\n");
                }
                else
                {
                    BatteryTestWriteLog("Battery Health Manager Setting: " + BatteryVariables.BatteryHealthManagerSetting.ToString() + "- Not Supported.\n");
                }
                //BatteryCareFunctionSetting
                if (BatteryVariables.BatteryCareFunctionSetting == -1)
                {
                    // -1 is the default set at the start of the method, and also what
                    // GetBatteryCareFunction returns when no recognised option is starred.
                    BatteryTestWriteLog("Battery Care Function Setting: (-1) Not Supported\n");
                }
                else
                {
                    BatteryTestWriteLog("Battery Care Function Setting: " + BatteryVariables.BatteryCareFunctionSetting.ToString() + "\n");
                }

                // The local success flag is true on every path that reaches this line, so a
                // finished run returns true regardless of the battery's result codes.
                isDataValid = HPAPI_Success;
            }
            catch (Exception)
            {
                // Any exception from the helpers, XML parsing or the test logic ends here with
                // false. The ref structures may already hold partial values written before the
                // throw.
                BatteryTestWriteLog("Exception thrown for GetBatteryTest() function. \n");
                isDataValid = false;
            }

            return isDataValid;
        }
#endregion

        /// <summary>
        /// Closes the WMI connection that every method here uses through WMIHelper.
        /// </summary>
        public void Dispose()
        {
            WMIHelper.CloseWMIConnection();
        }
    }
}
