using System;
using System.Threading.Tasks;

namespace Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper
{
    public partial class BatteryTestDecode
    {
        private static SYSDIAGBATTERIESTYPE[] SysDiagsManufacturerOnlyType;
        private static SYSDIAGBATTERIESTYPE[] SysDiagsBatteriesType;

        /// <summary>
        /// Accepts the characters allowed as a supplier code in the NNN- form. Codes that pass here
        /// but have no mapping below still end up as PACK_SUPPLIER_MAX.
        /// </summary>
        private bool isPackSupplierValid(char c)
        {
            if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'C'))
                return true;

            return false;
        }

        /// <summary>
        /// Reads the warranty length from the first digit of the identifier. For example, "312-..."
        /// gives 3. The string must be long enough for every index tested, because
        /// char.IsDigit(string, int) and the indexer throw when the index is past the end, and a
        /// null string throws too. Anything unrecognised keeps the default of 1.
        /// </summary>
        public ushort GetBatteryWarrantyLength(string pManufacturer)
        {
            ushort len = 1;

            if (char.IsDigit(pManufacturer, 0) &&
                    char.IsDigit(pManufacturer, 1) &&
                    char.IsDigit(pManufacturer, 2) && pManufacturer[3] == '-')
            {
                len = (ushort)(pManufacturer[0] - '0');
            }
            else if (char.IsDigit(pManufacturer, 0) && char.IsDigit(pManufacturer, 1) && pManufacturer[2] == '-')
            {
                len = (ushort)(pManufacturer[0] - '0');
            }
            else if (pManufacturer[0] == 'B' && pManufacturer[1] == 'P')
            {
                len = 3;
            }
            else if (char.IsDigit(pManufacturer, 0) && pManufacturer[0] != '0')
            {
                len = (ushort)(pManufacturer[0] - '0');
            }

            // A leading 8 is reported as 3, so "812-..." yields 3 and not 8.
            if (len == 8)
            {
                len = 3;
            }

            return len;
        }

        /// <summary>
        /// In the NNN- form the third digit picks the cycle count, and in the NN- form the first
        /// digit does. A digit missing from the table falls through to the later checks. For
        /// example, "304-" does not match on its third digit '4', so it is decided by its first
        /// digit '3' and gives 1000. Unmatched input returns 300.
        /// </summary>
        public ushort GetBatteryDesignCycleCount(string pManufacturer)
        {
            ushort count = 300;

            if (char.IsDigit(pManufacturer, 0) &&
                    char.IsDigit(pManufacturer, 1) &&
                    char.IsDigit(pManufacturer, 2) &&
                    pManufacturer[3] == '-')
            {
                if (pManufacturer[2] == '1')
                {
                    return 300;
                }
                else if (pManufacturer[2] == '2')
                {
                    return 600;
                }
                else if (pManufacturer[2] == '3')
                {
                    return 1000;
                }
                else if (pManufacturer[2] == '5')
                {
                    return 500;
                }
                else if (pManufacturer[2] == '8')
                {
                    return 1000;
                }
            }

            if (char.IsDigit(pManufacturer, 0) &&
                    char.IsDigit(pManufacturer, 1) &&
                    pManufacturer[2] == '-')
            {
                if (pManufacturer[0] == '1')
                {
                    return 300;
                }
                else if (pManufacturer[0] == '2')
                {
                    return 600;
                }
                else if (pManufacturer[0] == '3')
                {
                    return 1000;
                }
                else if (pManufacturer[0] == '5')
                {
                    return 500;
                }
                else if (pManufacturer[0] == '8')
                {
                    return 1000;
                }
            }

            if (pManufacturer[0] == 'B' && pManufacturer[1] == 'P')
            {
                return 1000;
            }


            if (char.IsDigit(pManufacturer, 0) &&
                    pManufacturer[0] != '0')
            {
                if (pManufacturer[0] == '1')
                {
                    return 300;
                }
                else if (pManufacturer[0] == '2')
                {
                    return 600;
                }
                else if (pManufacturer[0] == '3')
                {
                    return 1000;
                }
                else if (pManufacturer[0] == '5')
                {
                    return 500;
                }
                else if (pManufacturer[0] == '8')
                {
                    return 1000;
                }
            }

            return count;
        }

        /// <summary>
        /// In the digit forms, the second character is used as the type, so "312-" gives 1. The
        /// tables are consulted only when the identifier does not start with a usable digit. The
        /// comparisons use the current culture and ignore case.
        /// </summary>
        public ushort GetBatteryCalibrationType(string pManufacturer)
        {
            ushort type = 4;

            if (char.IsDigit(pManufacturer, 0) &&
                    char.IsDigit(pManufacturer, 1) &&
                    char.IsDigit(pManufacturer, 2) &&
                    pManufacturer[3] == '-')
            {
                type = (ushort)(pManufacturer[1] - '0');
            }
            else if (char.IsDigit(pManufacturer, 0) &&
                         char.IsDigit(pManufacturer, 1) &&
                         pManufacturer[2] == '-')
            {
                type = (ushort)(pManufacturer[1] - '0');
            }
            else if (char.IsDigit(pManufacturer, 0) &&
                         pManufacturer[0] != '0')
            {
                type = (ushort)(pManufacturer[1] - '0');
            }
            else
            {
                // Any match on name alone in the first table wins and returns at once.
                foreach (SYSDIAGBATTERIESTYPE t in SysDiagsManufacturerOnlyType)
                {
                    if (string.Equals(pManufacturer, t.ManufacturerName,
                            StringComparison.CurrentCultureIgnoreCase))
                    {
                        type = t.Type;
                        return type;
                    }
                }

                // In this table the whole identifier must equal both the manufacturer name and the
                // SystemID of the same entry.
                foreach (SYSDIAGBATTERIESTYPE t in SysDiagsBatteriesType)
                {
                    if (string.Equals(pManufacturer, t.ManufacturerName,
                            StringComparison.CurrentCultureIgnoreCase) &&
                        string.Equals(pManufacturer, t.SystemID,
                            StringComparison.CurrentCultureIgnoreCase))
                    {
                        type = t.Type;
                        break;
                    }
                }
            }

            return type;
        }

        /// <summary>
        /// Maps a supplier code to PACK_SUPPLIER. In the NNN- form the code is the character at
        /// index 4 and may be 0-9 or A-C. In the NN- form it is the character at index 3 and must
        /// be a digit, so A-C is never recognised there. Codes 0 and 6, and any other unmatched
        /// form, give PACK_SUPPLIER_MAX, which callers treat as unknown.
        /// </summary>
        public PACK_SUPPLIER BatteryGetPackSupplier(string Manufacturer)
        {
            var Pack = PACK_SUPPLIER.PACK_SUPPLIER_MAX;

            if (char.IsDigit(Manufacturer, 0) == true &&
                char.IsDigit(Manufacturer, 1) == true &&
                char.IsDigit(Manufacturer, 2) == true &&
                Manufacturer[3] == '-' &&
                isPackSupplierValid(char.Parse(Manufacturer.Substring(4, 1))) == true)
            {
                if (Manufacturer[4] == '1')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_SIMPLO;
                }
                else if (Manufacturer[4] == '2')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_DYNAPACK;
                }
                else if (Manufacturer[4] == '3')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_STL;
                }
                else if (Manufacturer[4] == '4')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_LGC;
                }
                else if (Manufacturer[4] == '5')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_SAMSUNG;
                }
                else if (Manufacturer[4] == '7')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_CELXPERT;
                }
                else if (Manufacturer[4] == '8')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_PANASONIC_SANYO;
                }
                else if (Manufacturer[4] == '9')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_SONY;
                }
                else if (Manufacturer[4] == 'A')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_COSMX;
                }
                else if (Manufacturer[4] == 'B')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_ATL;
                }
                else if (Manufacturer[4] == 'C')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_SUNWODA;
                }
            }
            else if (char.IsDigit(Manufacturer, 0) == true &&
                     char.IsDigit(Manufacturer, 1) == true &&
                     Manufacturer[2] == '-' &&
                     char.IsDigit(Manufacturer, 3) == true)
            {
                if (Manufacturer[3] == '1')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_SIMPLO;
                }
                else if (Manufacturer[3] == '2')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_DYNAPACK;
                }
                else if (Manufacturer[3] == '3')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_STL;
                }
                else if (Manufacturer[3] == '4')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_LGC;
                }
                else if (Manufacturer[3] == '5')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_SAMSUNG;
                }
                else if (Manufacturer[3] == '7')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_CELXPERT;
                }
                else if (Manufacturer[3] == '8')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_PANASONIC_SANYO;
                }
                else if (Manufacturer[3] == '9')
                {
                    Pack = PACK_SUPPLIER.PACK_SUPPLIER_SONY;
                }
            }
            else
            {
                Pack = PACK_SUPPLIER.PACK_SUPPLIER_MAX;
            }

            // Every lookup is logged, including the unknown result.
            BatteryTestWriteLog("BatteryGetPackSupplier() : PackSupplier: " + Pack.ToString() + "\n");
            return Pack;
        }

        /// <summary>
        /// Looks for a date preceded by a whitespace character, first as YYYY/MM/DD and then as
        /// MM/DD/YYYY. For example, "X 2019/05/17" gives 2019, 5 and 17. The ref outputs are
        /// written only when the method returns true.
        /// </summary>
        public bool GetBatteryDateFromSerialNumber(string SerialNumber,
            ref uint MFGYear, ref uint MFGMonth, ref uint MFGDay)
        {
            var i = 0;
            uint month, day, year;
            bool bValidDate = false;
            // These placeholders fail the digit test, so a whitespace character only counts once a
            // slash pattern has filled the fields. Values that are filled in carry over to later
            // whitespace positions in the same pass.
            string szTempMonth = "MM";
            string szTempDay = "DD";
            string szTempYear = "YYYY";

            /* 
             * loop from the beginning, and below is the string for comparison :
             * [space]YYYY/MM/DD
             */
            for (i = 0; i < SerialNumber.Length; i++)
            {
                /* try to find a space first */
                if (!char.Parse(SerialNumber.Substring(i, 1)).Equals(' ') &&
                        !char.Parse(SerialNumber.Substring(i, 1)).Equals('\t') &&
                        !char.Parse(SerialNumber.Substring(i, 1)).Equals('\n') &&
                        !char.Parse(SerialNumber.Substring(i, 1)).Equals('\r') &&
                        !char.Parse(SerialNumber.Substring(i, 1)).Equals('\f') &&
                        !char.Parse(SerialNumber.Substring(i, 1)).Equals('\v'))
                {
                    continue;
                }


                // The date occupies positions i+1 through i+10, so the scan stops once fewer than
                // ten characters follow the whitespace. A date right at the end of the string is
                // still read, because i+10 is then the last index.
                if (i + 10 >= SerialNumber.Length)
                {
                    break;
                }

                if (SerialNumber[i + 5] == '/' && SerialNumber[i + 8] == '/')
                {
                    /* YYYY/MM/DD */
                    szTempMonth = SerialNumber.Substring(i + 6, 2);
                    szTempDay = SerialNumber.Substring(i + 9, 2);
                    szTempYear = SerialNumber.Substring(i + 1, 4);
                }

                if (char.IsDigit(szTempMonth, 0) && char.IsDigit(szTempMonth, 1) &&
                        char.IsDigit(szTempDay, 0) && char.IsDigit(szTempDay, 1) &&
                        char.IsDigit(szTempYear, 0) && char.IsDigit(szTempYear, 1) &&
                        char.IsDigit(szTempYear, 2) && char.IsDigit(szTempYear, 3))
                {
                    bValidDate = true;
                    break;
                }
            }

            /*
             * if no valid date was found, loop again from the beginning and compare with :
             * [space]MM/DD/YYYY
             */
            if (bValidDate == false)
            {
                // This pass runs only when the YYYY/MM/DD pass found nothing. The temporary fields
                // may still hold a partial first-pass match, which the digit test below would
                // accept.
                for (i = 0; i < SerialNumber.Length; i++)
                {
                    if (!char.Parse(SerialNumber.Substring(i, 1)).Equals(' ') &&
                            !char.Parse(SerialNumber.Substring(i, 1)).Equals('\t') &&
                            !char.Parse(SerialNumber.Substring(i, 1)).Equals('\n') &&
                            !char.Parse(SerialNumber.Substring(i, 1)).Equals('\r') &&
                            !char.Parse(SerialNumber.Substring(i, 1)).Equals('\f') &&
                            !char.Parse(SerialNumber.Substring(i, 1)).Equals('\v'))
                    {
                        continue;
                    }

                    if (i + 10 >= SerialNumber.Length)
                    {
                        break;
                    }

                    if (SerialNumber[i + 3] == '/' && SerialNumber[i + 6] == '/')
                    {
                        /* MM/DD/YYYY */
                        szTempMonth = SerialNumber.Substring(i + 1, 2);
                        szTempDay = SerialNumber.Substring(i + 4, 2);
                        szTempYear = SerialNumber.Substring(i + 7, 4);
                    }

                    if (char.IsDigit(szTempMonth, 0) && char.IsDigit(szTempMonth, 1) &&
                            char.IsDigit(szTempDay, 0) && char.IsDigit(szTempDay, 1) &&
                            char.IsDigit(szTempYear, 0) && char.IsDigit(szTempYear, 1) &&
                            char.IsDigit(szTempYear, 2) && char.IsDigit(szTempYear, 3))
                    {
                        bValidDate = true;
                        break;
                    }
                }
            }

            /* convert month, day and year to integer values and save on "MFGMonth", "MFGDay" and "MFGYear" */
            if (bValidDate == true)
            {
                month = (uint)(((szTempMonth[0] - '0') * 10) + (szTempMonth[1] - '0'));
                day = (uint)(((szTempDay[0] - '0') * 10) + (szTempDay[1] - '0'));
                year = (uint)(((szTempYear[0] - '0') * 1000) + ((szTempYear[1] - '0') * 100) +
                              ((szTempYear[2] - '0') * 10) + (szTempYear[3] - '0'));

                // Only ranges are checked, not real calendar days, so 02/31 passes. Years before
                // 2000 are rejected.
                if (month > 0 && month < 13 && day > 0 && day < 32 && year > 1999)
                {
                    MFGYear = year;
                    MFGMonth = month;
                    MFGDay = day;
                    return true;
                }
            }

            return false;
        }

        static async Task<int> WriteLog(string Message)
        {
            return 1;
        }
        // This is a wrapper function for calling WriteLog because calling async function 
        // which returns an int value from a non asynchronous function would have produced 
        // an error.

        public int BatteryTestWriteLog(string Message)
        {
            // Blocks until the asynchronous log call finishes. Any exception it raises is
            // swallowed, so logging can never interrupt a battery check. The method always returns
            // 1.
            try
            {
                Task.Run(async () => await WriteLog(Message)).Wait();
            }
            catch (Exception)
            {
            }

            return 1;
        }

        /// <summary>
        /// Sets LowVoltageDisable and DeepDischarge from the four cell voltages, using thresholds
        /// that depend on pack supplier and manufacture year. Flags are only ever set to true here
        /// and never cleared, so values left over from an earlier call stay true. A cell voltage of
        /// 0 never sets either flag.
        /// </summary>
        public void BatteryCheckDeepDischargeAndLowVoltage(ref BatteryData BatteryData, ref BatteryFunctionalTest.BatteryInfo BatteryInfo)
        {
            PACK_SUPPLIER PackSupplier;
            uint Manufactyear = 0, Manufactmonth = 0, Manufactday = 0;

            PackSupplier = BatteryGetPackSupplier(BatteryData.Manufacturer);

            // An unknown supplier returns before any voltage check, leaving both flags exactly as
            // the caller passed them.
            if (PackSupplier == PACK_SUPPLIER.PACK_SUPPLIER_MAX)
            {
                BatteryTestWriteLog("BatteryCheckDeepDischargeAndLowVoltage(): Failed getting Battery Pack Supplier.\n");
                return;
            }

            // A serial number without a readable date also returns early with the flags untouched,
            // even when the supplier is known.
            if (!GetBatteryDateFromSerialNumber(BatteryData.SerialNumber, ref Manufactyear, ref Manufactmonth, ref Manufactday))
            {
                BatteryTestWriteLog("BatteryCheckDeepDischargeAndLowVoltage: Failed getting Battery Manufacture Date.\n");
                return;
            }

            if (PackSupplier == PACK_SUPPLIER.PACK_SUPPLIER_SONY ||
                    PackSupplier == PACK_SUPPLIER.PACK_SUPPLIER_STL ||
                    PackSupplier == PACK_SUPPLIER.PACK_SUPPLIER_CELXPERT)
            {
                BatteryTestWriteLog("Do not check for Deep Discharge or Low Voltage. Battery Pack Supplier Index is " + PackSupplier.ToString() + "\n");
                return;
            }
            else if (PackSupplier == PACK_SUPPLIER.PACK_SUPPLIER_SAMSUNG ||
                         PackSupplier == PACK_SUPPLIER.PACK_SUPPLIER_LGC)
            {
                if (Manufactyear >= 2018)
                {
                    /* This includes 2018 batteries only and not older batteries */
                }
                else
                {
                    BatteryTestWriteLog("Do not check for Deep Discharge or Low Voltage. Battery Pack Supplier is " + PackSupplier.ToString() + "Date : " + Manufactmonth.ToString() + "/" + Manufactday.ToString() + "/" + Manufactyear.ToString() + "\n");
                    return;
                }
            }
            else if (PackSupplier == PACK_SUPPLIER.PACK_SUPPLIER_DYNAPACK)
            {
                // Older packs use a higher low-voltage cut of 2000 instead of 1500. A reading
                // below 2000 sets LowVoltageDisable, and a reading from 2000 up to 2999 sets
                // DeepDischarge.
                if (Manufactyear >= 2018)
                {
                    /* This includes 2018 batteries only and not older batteries */
                }
                else
                {
                    if (BatteryInfo.CellVoltage1 > 0 &&
                            BatteryInfo.CellVoltage1 < 2000)
                    {
                        BatteryData.LowVoltageDisable = true;
                    }
                    if (BatteryInfo.CellVoltage2 > 0 &&
                            BatteryInfo.CellVoltage2 < 2000)
                    {
                        BatteryData.LowVoltageDisable = true;
                    }
                    if (BatteryInfo.CellVoltage3 > 0 &&
                            BatteryInfo.CellVoltage3 < 2000)
                    {
                        BatteryData.LowVoltageDisable = true;
                    }
                    if (BatteryInfo.CellVoltage4 > 0 &&
                            BatteryInfo.CellVoltage4 < 2000)
                    {
                        BatteryData.LowVoltageDisable = true;
                    }

                    if (BatteryInfo.CellVoltage1 >= 2000 &&
                            BatteryInfo.CellVoltage1 < 3000)
                    {
                        BatteryData.DeepDischarge = true;
                    }
                    if (BatteryInfo.CellVoltage2 >= 2000 &&
                            BatteryInfo.CellVoltage2 < 3000)
                    {
                        BatteryData.DeepDischarge = true;
                    }
                    if (BatteryInfo.CellVoltage3 >= 2000 &&
                            BatteryInfo.CellVoltage3 < 3000)
                    {
                        BatteryData.DeepDischarge = true;
                    }
                    if (BatteryInfo.CellVoltage4 >= 2000 &&
                            BatteryInfo.CellVoltage4 < 3000)
                    {
                        BatteryData.DeepDischarge = true;
                    }
                }
            }
            else if (PackSupplier == PACK_SUPPLIER.PACK_SUPPLIER_SIMPLO)
            {
                // This branch uses a 2015 cut-off, while the Samsung, LGC and Dynapack branches
                // use 2018.
                if (Manufactyear >= 2015)
                {
                }
                else
                {
                    if (BatteryInfo.CellVoltage1 > 0 &&
                            BatteryInfo.CellVoltage1 < 2000)
                    {
                        BatteryData.LowVoltageDisable = true;
                    }
                    if (BatteryInfo.CellVoltage2 > 0 &&
                            BatteryInfo.CellVoltage2 < 2000)
                    {
                        BatteryData.LowVoltageDisable = true;
                    }
                    if (BatteryInfo.CellVoltage3 > 0 &&
                            BatteryInfo.CellVoltage3 < 2000)
                    {
                        BatteryData.LowVoltageDisable = true;
                    }
                    if (BatteryInfo.CellVoltage4 > 0 &&
                            BatteryInfo.CellVoltage4 < 2000)
                    {
                        BatteryData.LowVoltageDisable = true;
                    }

                    if (BatteryInfo.CellVoltage1 >= 2000 &&
                            BatteryInfo.CellVoltage1 < 3000)
                    {
                        BatteryData.DeepDischarge = true;
                    }
                    if (BatteryInfo.CellVoltage2 >= 2000 &&
                            BatteryInfo.CellVoltage2 < 3000)
                    {
                        BatteryData.DeepDischarge = true;
                    }
                    if (BatteryInfo.CellVoltage3 >= 2000 &&
                            BatteryInfo.CellVoltage3 < 3000)
                    {
                        BatteryData.DeepDischarge = true;
                    }
                    if (BatteryInfo.CellVoltage4 >= 2000 &&
                            BatteryInfo.CellVoltage4 < 3000)
                    {
                        BatteryData.DeepDischarge = true;
                    }
                }
            }

            // This block runs for every supplier that got past the early returns, not only for
            // those handled above. A reading from 1 to 1499 sets LowVoltageDisable, and a reading
            // from 1500 to 2999 sets DeepDischarge. For example, a cell at 1800 on a pre-2018
            // Dynapack pack sets LowVoltageDisable in the branch above and DeepDischarge here.
            if (BatteryInfo.CellVoltage1 > 0 &&
                    BatteryInfo.CellVoltage1 < 1500)
            {
                BatteryData.LowVoltageDisable = true;
            }

            if (BatteryInfo.CellVoltage2 > 0 &&
                    BatteryInfo.CellVoltage2 < 1500)
            {
                BatteryData.LowVoltageDisable = true;
            }

            if (BatteryInfo.CellVoltage3 > 0 &&
                    BatteryInfo.CellVoltage3 < 1500)
            {
                BatteryData.LowVoltageDisable = true;
            }

            if (BatteryInfo.CellVoltage4 > 0 &&
                    BatteryInfo.CellVoltage4 < 1500)
            {
                BatteryData.LowVoltageDisable = true;
            }

            if (BatteryInfo.CellVoltage1 >= 1500 &&
                    BatteryInfo.CellVoltage1 < 3000)
            {
                BatteryData.DeepDischarge = true;
            }

            if (BatteryInfo.CellVoltage2 >= 1500 &&
                    BatteryInfo.CellVoltage2 < 3000)
            {
                BatteryData.DeepDischarge = true;
            }

            if (BatteryInfo.CellVoltage3 >= 1500 &&
                    BatteryInfo.CellVoltage3 < 3000)
            {
                BatteryData.DeepDischarge = true;
            }

            if (BatteryInfo.CellVoltage4 >= 1500 &&
                    BatteryInfo.CellVoltage4 < 3000)
            {
                BatteryData.DeepDischarge = true;
            }
        }
    }
}
