using System;

namespace Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper
{
    /// <summary>
    /// BatteryFunctionalTest.
    /// </summary>
    public class BatteryFunctionalTest
    {
        /// <summary>
        /// Numeric verdict codes returned to callers as UInt16, so the values themselves are the
        /// contract and must not be renumbered. They fall into bands: 0-5 good, 32-36 calibrate,
        /// 48-52 weak, 64-73 hard failures, 96 absent, 112-116 very weak, and 144 and up for read
        /// or software errors. Within the good, calibrate, weak and very weak bands the offsets
        /// have the same meaning: +1 no AC, +2 multi-battery, +3 temperature, +4 deep discharge.
        /// For example, weak is 48 and weak without AC is 49.
        /// </summary>
        private enum BatteryTestResults
        {
            BATT_TEST_OK = 0,          // general battery test log for ok
            BATT_TEST_OK_NO_AC = 1,          // general battery test log if AC is absent
            BATT_TEST_OK_MULTI_BATTERY = 2,          // general battery test log if no charging due to system support
            BATT_TEST_OK_TEMP = 3,          // battery test log for abnormal battery temperature
            BATT_TEST_OK_DEEP_DISCHARGE = 4,          // battery test log for detected deep discharge
            BATT_TEST_OK_LOW_AMBIENT_TEMP = 5,          // battery test log for low ambient temp
            BATT_TEST_CALIBRATE = 32,         // general battery test log if calibration needed
            BATT_TEST_CALIBRATE_NO_AC = 33,         // general battery test log if calibration needed but AC power not present
            BATT_TEST_CALIBRATE_MULTI_BATTERY = 34,         // general battery test log if calibration needed, no charging due to system support
            BATT_TEST_CALIBRATE_TEMP = 35,         // battery test log for battery temperature requiring calibration
            BATT_TEST_CALIBRATE_DEEP_DISCHARGE = 36,         // battery test log for detected deep discharge requiring calibration
            BATT_TEST_WEAK = 48,         // general battery test log if charging is needed
            BATT_TEST_WEAK_NO_AC = 49,         // general battery test log if charging is needed, but AC power not present
            BATT_TEST_WEAK_MULTI_BATTERY = 50,         // general battery test log if charging is needed, no charging due to system support
            BATT_TEST_WEAK_TEMP = 51,         // battery abnormal temperature with charging is requested
            BATT_TEST_WEAK_DEEP_DISCHARGE = 52,         // battery test log for detected deep discharge
            BATT_TEST_BAD_CELL = 64,         // general battery test log if voltage of cells are out of spec
            BATT_TEST_TEMPERATURE_ALARM = 65,         // general battery test log if temperature is not normal
            BATT_TEST_BLOWN_FUSE = 66,         // general battery test log if charging fuse is blown
            BATT_TEST_OVER_CHARGE_ALARM = 67,         // general battery test log if overcharged
            BATT_TEST_BAD_DESIGN_VOLTAGE = 68,         // general battery test log if design voltage is out of range
            BATT_TEST_NOT_CHARGING = 69,         // general battery test log if no charging current is delivered
            BATT_TEST_VOLTAGE_OUT_OF_SPEC = 70,         // general battery test log if charge voltage is out of range
            BATT_TEST_CORRUPT_CAPACITY = 71,         // general battery test log if capacity is corrupted
            BATT_TEST_TRICKLE_OVERCHARGE = 72,         // general battery test log if charging current is over tricker charge current
            BATT_TEST_LOW_VOLTAGE_DISABLE = 73,         // general battery test log if current state is low voltage disable charge
            BATT_TEST_NO_BATTERY = 96,         // general battery test log if battery is absent
            BATT_TEST_VERY_WEAK = 112,        // general battery test log if charging is needed, battery is too weak to detect. So recharge is necessary.
            BATT_TEST_VERY_WEAK_NO_AC = 113,        // general battery test log if very weak battery and AC power not present
            BATT_TEST_VERY_WEAK_MULTI_BATTERY = 114,        // general battery test log if very weak battery and no charging due to system support
            BATT_TEST_VERY_WEAK_TEMP = 115,        // general battery test log if very weak battery and battery temperature abnormal
            BATT_TEST_VERY_WEAK_DEEP_DISCHARGE = 116,        // general battery test log if very weak battery and deep discharge detected
            BATT_TEST_BATTERY_INVALID_DATA_RETURNED = 144,        // general battery test log if battery returned invalid data
            BATT_TEST_BATTERY_COMM_FAILURE = 145,        // general battery test log if battery communication failed
            BATT_TEST_BATTERY_BUSY = 146,        // general battery test log if battery is busy
            BATT_TEST_SOFTWARE_ERROR = 147,        // general battery test log if software error occurs
            BATT_TEST_BIOS_CHARGE_ERROR = 149,        // battery test log for BIOS charge error catched by OS
        }

        /// <summary>
        /// HpBatteryFunctionalTestLogic.
        /// </summary>
        public UInt16 HpBatteryFunctionalTestLogic(BatteryInfo BatteryData, Boolean ACPowerOn, UInt16 ChargeCapacity,
            Boolean ChargeTest, Boolean BatteryCharge, Boolean TempCharge, Boolean DeepDischarge, Boolean FullCharge,
            Boolean LowVoltageDisable, Boolean BatteryLowTemp, UInt16 BatteryCount)
        {

            UInt16 MaxCellVolt, MinCellVolt, CellCount;
            BatteryTestDecode LogStrings = new BatteryTestDecode();

            // Temperature is checked before any voltage or cell data, so an overheated pack is
            // reported as a temperature alarm even if its cells are also bad. The comparison is
            // strictly above 80, so a reading of exactly 80 passes.
            if (BatteryData.Temperature > 80)
            {
                LogStrings.BatteryTestWriteLog("Battery temperature is  (" + BatteryData.Temperature.ToString() + "C) over upper limit\n");
                return (UInt16)BatteryTestResults.BATT_TEST_TEMPERATURE_ALARM;
            }
            else if (((BatteryData.StatusWord & 0x1000) != 0) && (BatteryData.Temperature < 45))
            {
                // This branch is reached only when status bit 0x1000 is set and Temperature is
                // below 45. The bit reported by itself with a reading of 45 to 80 falls through to
                // the remaining checks. Low ambient temperature downgrades the alarm to a
                // good-with-qualifier result.
                if (BatteryLowTemp == true)
                {
                    LogStrings.BatteryTestWriteLog("Battery temperature is (" + BatteryData.Temperature.ToString() + " C) below lower limit, and BATT_STATUS_OVER_TEMP_ALARM is set. However, Low Ambient Temperature is detected.\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_OK_LOW_AMBIENT_TEMP;
                }
                else
                {
                    LogStrings.BatteryTestWriteLog("Battery temperature is (" + BatteryData.Temperature.ToString() + "C) below lower limit, and BATT_STATUS_OVER_TEMP_ALARM is set.\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TEMPERATURE_ALARM;
                }
            }

            // CellCount stays 0 unless a branch below sets it, and the design-voltage/cell-count
            // comparison further down depends on it.
            CellCount = 0;

            // Cell topology is chosen from DesignVoltage alone, in millivolts: below 4000 is one
            // cell, 4000-7999 is two, and 8000 and up reads all four cell registers. A 4-cell pack
            // therefore goes through the last branch as well.
            if (BatteryData.DesignVoltage < 4000)
            {
                //
                // 1 cell batteries
                //

                CellCount = 1;

                // A single-cell pack has no spread to measure. The zeros here are never used
                // because the spread test requires CellCount > 1.
                MaxCellVolt = 0;
                MinCellVolt = 0;
            }
            else if (BatteryData.DesignVoltage < 8000)
            {
                //
                // 2 cell batteries
                //

                CellCount = 2;

                // Two-cell packs are read from registers 3 and 4, not 1 and 2. CellCount is set to
                // 2 regardless of what those registers hold.
                MaxCellVolt = BatteryData.CellVoltage4;
                MinCellVolt = BatteryData.CellVoltage3;

                if (BatteryData.CellVoltage3 > BatteryData.CellVoltage4)
                {
                    MaxCellVolt = BatteryData.CellVoltage3;
                    MinCellVolt = BatteryData.CellVoltage4;
                }
            }
            else
            {
                //
                // 3 cell batteries
                //

                MinCellVolt = BatteryData.CellVoltage1;

                // A zero in cell 1 is tolerated and simply not counted. In that case 30000 seeds
                // the minimum so that the next non-zero cell replaces it.
                if (BatteryData.CellVoltage1 == 0)
                {
                    MinCellVolt = 30000;
                }
                else
                {
                    CellCount++;
                }

                if (BatteryData.CellVoltage2 != 0)
                {
                    CellCount++;

                    if (BatteryData.CellVoltage2 < MinCellVolt)
                    {
                        MinCellVolt = BatteryData.CellVoltage2;
                    }
                }
                else
                {
                    // From this branch on, cells 2 and 3 must both be non-zero. A zero in either
                    // is treated as a bad cell immediately, before the spread test.
                    LogStrings.BatteryTestWriteLog("Battery CellVoltage2 is 0.\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_BAD_CELL;
                }

                if (BatteryData.CellVoltage3 != 0)
                {
                    CellCount++;

                    if (BatteryData.CellVoltage3 < MinCellVolt)
                    {
                        MinCellVolt = BatteryData.CellVoltage3;
                    }
                }
                else
                {
                    LogStrings.BatteryTestWriteLog("Battery CellVoltage3 is 0.\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_BAD_CELL;
                }

                // A zero in cell 4 is allowed and leaves CellCount one lower, which is how a
                // 3-cell pack in this branch ends up with CellCount 3.
                if (BatteryData.CellVoltage4 != 0)
                {
                    CellCount++;

                    if (BatteryData.CellVoltage4 < MinCellVolt)
                    {
                        MinCellVolt = BatteryData.CellVoltage4;
                    }
                }

                // The maximum is taken over all four registers, including zeros. Zeros cannot
                // raise it, so unused cells do not affect the spread.
                MaxCellVolt = BatteryData.CellVoltage1;

                if (BatteryData.CellVoltage2 > MaxCellVolt)
                {
                    MaxCellVolt = BatteryData.CellVoltage2;
                }

                if (BatteryData.CellVoltage3 > MaxCellVolt)
                {
                    MaxCellVolt = BatteryData.CellVoltage3;
                }

                if (BatteryData.CellVoltage4 > MaxCellVolt)
                {
                    MaxCellVolt = BatteryData.CellVoltage4;
                }
            }

            // The spread is computed in int after UInt16 promotion, so it cannot wrap. For
            // example, cells at 4150 and 3600 mV give 550, which is more than 500 and is reported
            // as a bad cell, while 4100 and 3600 give exactly 500 and pass.
            if (CellCount > 1 && (MaxCellVolt - MinCellVolt) > 500)
            {
                LogStrings.BatteryTestWriteLog("Battery cell voltage difference is out of range. MaxCellVolt(" + MaxCellVolt.ToString() + "mV), MinCellVolt(" + MinCellVolt.ToString() + "mV)\n");
                return (UInt16)BatteryTestResults.BATT_TEST_BAD_CELL;
            }

            // 4-cell battery
            if (BatteryData.DesignVoltage < 14400 || BatteryData.DesignVoltage > 15200)
            {
                if (BatteryData.DesignVoltage != 14240)
                {
                    if (BatteryData.DesignVoltage != 15400)
                    {
                        if (BatteryData.DesignVoltage != 15440)
                        {
                            // 3-cell battery
                            if (BatteryData.DesignVoltage < 10800 || BatteryData.DesignVoltage > 11400)
                            {
                                if (BatteryData.DesignVoltage != 10680)
                                {
                                    if (BatteryData.DesignVoltage != 11550)
                                    {
                                        if (BatteryData.DesignVoltage != 11580)
                                        {
                                            // 2-cell battery
                                            if (BatteryData.DesignVoltage < 7200 || BatteryData.DesignVoltage > 7600)
                                            {
                                                if (BatteryData.DesignVoltage != 7120)
                                                {
                                                    if (BatteryData.DesignVoltage != 7700)
                                                    {
                                                        if (BatteryData.DesignVoltage != 7720)
                                                        {
                                                            // 1-cell battery
                                                            if (BatteryData.DesignVoltage < 3600 || BatteryData.DesignVoltage > 3800)
                                                            {
                                                                if (BatteryData.DesignVoltage != 3560)
                                                                {
                                                                    if (BatteryData.DesignVoltage != 3850)
                                                                    {
                                                                        LogStrings.BatteryTestWriteLog("Battery DesignVoltage (" + BatteryData.DesignVoltage.ToString() + "mV) is invalid.\n");
                                                                        return (UInt16)BatteryTestResults.BATT_TEST_BAD_DESIGN_VOLTAGE;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // 4-cell battery
            if (BatteryData.DesignVoltage >= 14240 && BatteryData.DesignVoltage <= 15440)
            {
                if (CellCount != 4)
                {
                    LogStrings.BatteryTestWriteLog("Battery DesignVoltage (" + BatteryData.DesignVoltage.ToString() + "mV) and CellCount (" + CellCount.ToString() + "cells) mismatch.\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_BAD_CELL;
                }
            }

            // 3-cell battery
            if (BatteryData.DesignVoltage >= 10680 && BatteryData.DesignVoltage <= 11580)
            {
                if (CellCount != 3)
                {
                    LogStrings.BatteryTestWriteLog("Battery DesignVoltage (" + BatteryData.DesignVoltage.ToString() + "mV) and CellCount (" + CellCount.ToString() + "cells) mismatch.\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_BAD_CELL;
                }
            }

            // 2-cell battery
            if (BatteryData.DesignVoltage >= 7120 && BatteryData.DesignVoltage <= 7720)
            {
                if (CellCount != 2)
                {
                    LogStrings.BatteryTestWriteLog("Battery DesignVoltage (" + BatteryData.DesignVoltage.ToString() + "mV) and CellCount (" + CellCount.ToString() + "cells) mismatch.\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_BAD_CELL;
                }
            }

            // 1-cell battery
            if (BatteryData.DesignVoltage >= 3560 && BatteryData.DesignVoltage <= 3850)
            {
                if (CellCount != 1)
                {
                    LogStrings.BatteryTestWriteLog("Battery DesignVoltage (" + BatteryData.DesignVoltage.ToString() + "mV) and CellCount (" + CellCount.ToString() + "cells) mismatch.\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_BAD_CELL;
                }
            }

            //
            // Check charging current
            //
            if (ChargeTest == true)
            {
                // A zero current is reported as a possible blown fuse only when status bit 0x0020
                // is clear. This check comes before the trickle checks, so a zero reading never
                // reaches them.
                if (BatteryData.Current == 0 && (BatteryData.StatusWord & 0x0020) == 0)
                {
                    LogStrings.BatteryTestWriteLog("Battery fuse may be blown.\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_BLOWN_FUSE;
                }

                // Trickle rule: while the pack voltage is still below a per-family floor, more
                // than 500 mA of charge current is flagged. The range floors are 10000, 7500, 5000
                // and 2500 mV for 4, 3, 2 and 1 cells, which is 2500 mV per cell. The exact design
                // voltages have their own floors, for example 14240 uses 9840 and 15400 or 15440
                // use 10200. Current is unsigned, so only the magnitude is compared.
                if (BatteryData.DesignVoltage >= 14400 && BatteryData.DesignVoltage <= 15200
                    && BatteryData.Voltage < 10000 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }

                if (BatteryData.DesignVoltage == 14240 && BatteryData.Voltage < 9840 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }

                if (BatteryData.DesignVoltage == 15400 && BatteryData.Voltage < 10200 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }

                if (BatteryData.DesignVoltage == 15440 && BatteryData.Voltage < 10200 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }

                if (BatteryData.DesignVoltage >= 10800 && BatteryData.DesignVoltage <= 11400
                    && BatteryData.Voltage < 7500 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }

                if (BatteryData.DesignVoltage == 10680 && BatteryData.Voltage < 7380 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }

                if (BatteryData.DesignVoltage == 11550 && BatteryData.Voltage < 7650 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }

                if (BatteryData.DesignVoltage == 11580 && BatteryData.Voltage < 7650 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }

                if (BatteryData.DesignVoltage >= 7200 && BatteryData.DesignVoltage <= 7600
                    && BatteryData.Voltage < 5000 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }

                if (BatteryData.DesignVoltage == 7120 && BatteryData.Voltage < 4920 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }

                if (BatteryData.DesignVoltage == 7700 && BatteryData.Voltage < 5100 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }

                if (BatteryData.DesignVoltage == 7720 && BatteryData.Voltage < 5100 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }

                if (BatteryData.DesignVoltage >= 3600 && BatteryData.DesignVoltage <= 3800
                    && BatteryData.Voltage < 2500 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }

                if (BatteryData.DesignVoltage == 3560 && BatteryData.Voltage < 2460 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }

                if (BatteryData.DesignVoltage == 3850 && BatteryData.Voltage < 2550 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }

                // This runs after all trickle checks. It reports no charging when Current is below
                // 10000 mA with status bit 0x0040 set and bit 0x0020 clear.
                if (BatteryData.Current < 10000 && (BatteryData.StatusWord & 0x0040) != 0 && (BatteryData.StatusWord & 0x0020) == 0)
                {
                    LogStrings.BatteryTestWriteLog("Battery charging current (" + BatteryData.Current.ToString() + "mA) is too small.\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_NOT_CHARGING;
                }
            }

            //
            // Check charging voltage
            //
            if (ChargeTest == true)
            {
                // Over-voltage limits are 4400 mV per cell for the range values, giving 17600,
                // 13200, 8800 and 4400 mV. The exact design voltages have their own limits, for
                // example 14240 up to 17440 and 3850 up to 4500. Each check uses a strict
                // greater-than, so a reading equal to the limit passes.
                if (BatteryData.DesignVoltage >= 14400 && BatteryData.DesignVoltage <= 15200
                    && BatteryData.Voltage > 17600)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }

                if (BatteryData.DesignVoltage == 14240 && BatteryData.Voltage > 17440)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }

                if (BatteryData.DesignVoltage == 15400 && BatteryData.Voltage > 18000)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }

                if (BatteryData.DesignVoltage == 15440 && BatteryData.Voltage > 18000)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }

                if (BatteryData.DesignVoltage >= 10800 && BatteryData.DesignVoltage <= 11400
                    && BatteryData.Voltage > 13200)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }

                if (BatteryData.DesignVoltage == 10680 && BatteryData.Voltage > 13080)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }

                if (BatteryData.DesignVoltage == 11550 && BatteryData.Voltage > 13500)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }

                if (BatteryData.DesignVoltage == 11580 && BatteryData.Voltage > 13500)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }

                if (BatteryData.DesignVoltage >= 7200 && BatteryData.DesignVoltage <= 7600
                    && BatteryData.Voltage > 8800)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }

                if (BatteryData.DesignVoltage == 7120 && BatteryData.Voltage > 8720)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }

                if (BatteryData.DesignVoltage == 7700 && BatteryData.Voltage > 9000)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }

                if (BatteryData.DesignVoltage == 7720 && BatteryData.Voltage > 9000)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }

                if (BatteryData.DesignVoltage >= 3600 && BatteryData.DesignVoltage <= 3800
                    && BatteryData.Voltage > 4400)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }

                if (BatteryData.DesignVoltage == 3560 && BatteryData.Voltage > 4360)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }

                if (BatteryData.DesignVoltage == 3850 && BatteryData.Voltage > 4500)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
            }
            // Full-charge capacity above 110% of design is treated as corrupt data. The
            // multiplication is done in int after UInt16 promotion, so 65535 × 11 cannot overflow.
            // For example, with a design of 4000, 4400 passes (44000 is not greater than 44000)
            // but 4401 fails. A DesignCapacity of 0 flags any non-zero full-charge capacity.
            if (BatteryData.FullChargeCapacity * 10 > BatteryData.DesignCapacity * 11)
            {
                LogStrings.BatteryTestWriteLog("Battery capacity may be corrupted. (FullChargeCapacity " + BatteryData.FullChargeCapacity.ToString() + "mAH, DesignCapacity " + BatteryData.DesignCapacity.ToString() + "mAH.)\n");
                return (UInt16)BatteryTestResults.BATT_TEST_CORRUPT_CAPACITY;
            }


            // A MaxError above 5 gives a calibration verdict ahead of any charge-level verdict, so
            // a weak battery that also needs calibration is reported as needing calibration. The
            // qualifiers are tested in a fixed priority that is repeated in every tier below: low
            // ambient temperature, low voltage disable, no AC, multi-battery, temperature, deep
            // discharge.
            if (BatteryData.MaxError > 5)
            {
                // Low ambient temperature is checked first and returns the good/low-ambient code,
                // not a calibrate code, so it hides the calibration need from the numeric result.
                // Only the log records it.
                if (BatteryLowTemp == true)
                {
                    LogStrings.BatteryTestWriteLog("Battery calibration is needed; but Low Ambient Temperature is detected. (MaxError " + BatteryData.MaxError.ToString() + ")\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_OK_LOW_AMBIENT_TEMP;
                }
                // Low voltage disable has a single code (73) that does not say which tier it came
                // from. The log text is the only record of whether calibration, weak or very weak
                // was involved.
                if (LowVoltageDisable == true)
                {
                    LogStrings.BatteryTestWriteLog("Battery calibration is needed; but Low Voltage Disable is detected. (MaxError " + BatteryData.MaxError.ToString() + ")\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_LOW_VOLTAGE_DISABLE;
                }
                if (ACPowerOn == false)
                {
                    LogStrings.BatteryTestWriteLog("Battery calibration is needed; but AC adapter is absent. (MaxError " + BatteryData.MaxError.ToString() + ")\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_CALIBRATE_NO_AC;
                }
                // The multi-battery qualifier applies only when charging is unavailable and more
                // than one battery is present. With a single battery, BatteryCharge false is
                // ignored here.
                if (BatteryCharge == false && BatteryCount > 1)
                {
                    LogStrings.BatteryTestWriteLog("Battery calibration is needed; but charging is unsupported in current system. (MaxError " + BatteryData.MaxError.ToString() + ")\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_CALIBRATE_MULTI_BATTERY;
                }
                // TempCharge works the opposite way from the other flags: false means the
                // temperature condition is present.
                if (TempCharge == false)
                {
                    LogStrings.BatteryTestWriteLog("Battery calibration is needed; but battery temperature abnormal was detected. (MaxError " + BatteryData.MaxError.ToString() + ")\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_CALIBRATE_TEMP;
                }
                if (DeepDischarge == true)
                {
                    LogStrings.BatteryTestWriteLog("Battery calibration is needed; but deep discharge was detected. (MaxError " + BatteryData.MaxError.ToString() + ")\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_CALIBRATE_DEEP_DISCHARGE;
                }
                LogStrings.BatteryTestWriteLog("Battery calibration is needed. (MaxError " + BatteryData.MaxError.ToString() + ")\n");
                return (UInt16)BatteryTestResults.BATT_TEST_CALIBRATE;
            }

            //
            // Normal charge - weak battery
            //

            if (ChargeCapacity >= 25 && ChargeCapacity < 50)
            {
                if (BatteryLowTemp == true)
                {
                    LogStrings.BatteryTestWriteLog("Battery is weak and needs charging; but Low Ambient Temperature is detected. (Current Capacity " + ChargeCapacity.ToString() + "%)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_OK_LOW_AMBIENT_TEMP;
                }
                if (LowVoltageDisable == true)
                {
                    LogStrings.BatteryTestWriteLog("Battery is weak and needs charging; but Low Voltage Disable is detected. (Current Capacity " + ChargeCapacity.ToString() + "%)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_LOW_VOLTAGE_DISABLE;
                }
                if (ACPowerOn == false)
                {
                    LogStrings.BatteryTestWriteLog("Battery is weak and needs charging; but AC adapter is absent. (Current Capacity " + ChargeCapacity.ToString() + "%)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_WEAK_NO_AC;
                }
                if (BatteryCharge == false && BatteryCount > 1)
                {
                    LogStrings.BatteryTestWriteLog("Battery is weak and needs charging; but charging is unsupported in current system. (Current Capacity " + ChargeCapacity.ToString() + "%)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_WEAK_MULTI_BATTERY;
                }
                if (TempCharge == false)
                {
                    LogStrings.BatteryTestWriteLog("Battery is weak and needs charging; but battery temperature abnormal was detected. (Current Capacity " + ChargeCapacity.ToString() + "%)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_WEAK_TEMP;
                }
                if (DeepDischarge == true)
                {
                    LogStrings.BatteryTestWriteLog("Battery is weak and needs charging; but deep discharge was detected. (Current Capacity " + ChargeCapacity.ToString() + "%)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_WEAK_DEEP_DISCHARGE;
                }
                LogStrings.BatteryTestWriteLog("Battery is weak and needs charging. (Current Capacity " + ChargeCapacity.ToString() + "%)\n");
                return (UInt16)BatteryTestResults.BATT_TEST_WEAK;
            }

            //
            // Normal charge - very weak battery
            //
            if (ChargeCapacity < 25)
            {
                if (BatteryLowTemp == true)
                {
                    LogStrings.BatteryTestWriteLog("Battery is very weak and needs charging; but Low Ambient Temperature is detected. (Current Capacity " + ChargeCapacity.ToString() + "%)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_OK_LOW_AMBIENT_TEMP;
                }
                if (LowVoltageDisable == true)
                {
                    LogStrings.BatteryTestWriteLog("Battery is very weak and needs charging; but Low Voltage Disable is detected. (Current Capacity " + ChargeCapacity.ToString() + "%)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_LOW_VOLTAGE_DISABLE;
                }
                if (ACPowerOn == false)
                {
                    LogStrings.BatteryTestWriteLog("Battery is very weak and needs charging; but AC adapter is absent. (Current Capacity " + ChargeCapacity.ToString() + "%)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VERY_WEAK_NO_AC;
                }
                if (BatteryCharge == false && BatteryCount > 1)
                {
                    LogStrings.BatteryTestWriteLog("Battery is very weak and needs charging; but charging is unsupported in current system. (Current Capacity " + ChargeCapacity.ToString() + "%)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VERY_WEAK_MULTI_BATTERY;
                }
                if (TempCharge == false)
                {
                    LogStrings.BatteryTestWriteLog("Battery is very weak and needs charging; but battery temperature abnormal was detected. (Current Capacity " + ChargeCapacity.ToString() + "%)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VERY_WEAK_TEMP;
                }
                if (DeepDischarge == true)
                {
                    LogStrings.BatteryTestWriteLog("Battery is very weak and needs charging; but deep discharge was detected. (Current Capacity " + ChargeCapacity.ToString() + "%)\n");
                    return (UInt16)BatteryTestResults.BATT_TEST_VERY_WEAK_DEEP_DISCHARGE;
                }
                LogStrings.BatteryTestWriteLog("Battery is very weak and needs charging. (Current Capacity " + ChargeCapacity.ToString() + "%)\n");
                return (UInt16)BatteryTestResults.BATT_TEST_VERY_WEAK;
            }


            //
            // Normal battery
            //
            if (BatteryLowTemp == true)
            {
                LogStrings.BatteryTestWriteLog("Battery state is good; but Low Ambient Temperature is detected.\n");
                return (UInt16)BatteryTestResults.BATT_TEST_OK_LOW_AMBIENT_TEMP;
            }
            if (LowVoltageDisable == true)
            {
                LogStrings.BatteryTestWriteLog("Battery state is good; but Low Voltage Disable is detected.\n");
                return (UInt16)BatteryTestResults.BATT_TEST_LOW_VOLTAGE_DISABLE;
            }
            if (ACPowerOn == false)
            {
                LogStrings.BatteryTestWriteLog("Battery state is good; but AC adapter is absent.\n");
                return (UInt16)BatteryTestResults.BATT_TEST_OK_NO_AC;
            }
            if (BatteryCharge == false && BatteryCount > 1)
            {
                LogStrings.BatteryTestWriteLog("Battery state is good; but charging is unsupported in current system.\n");
                return (UInt16)BatteryTestResults.BATT_TEST_OK_MULTI_BATTERY;
            }
            if (TempCharge == false)
            {
                LogStrings.BatteryTestWriteLog("Battery state is good; but battery temperature abnormal was detected.\n");
                return (UInt16)BatteryTestResults.BATT_TEST_OK_TEMP;
            }

            if (DeepDischarge == true)
            {
                LogStrings.BatteryTestWriteLog("Battery state is good; but deep discharge was detected.\n");
                return (UInt16)BatteryTestResults.BATT_TEST_OK_DEEP_DISCHARGE;
            }

            LogStrings.BatteryTestWriteLog("Battery state is good.\n");
            return (UInt16)BatteryTestResults.BATT_TEST_OK;
        }

        /// <summary>
        /// BatteryInfo
        /// </summary>
        public struct BatteryInfo
        {
            /// <summary>
            /// CellVoltage1
            /// </summary>
            public UInt16 CellVoltage1;
            /// <summary>
            /// CellVoltage2
            /// </summary>
            public UInt16 CellVoltage2;
            /// <summary>
            /// CellVoltage3
            /// </summary>
            public UInt16 CellVoltage3;
            /// <summary>
            /// CellVoltage4
            /// </summary>
            public UInt16 CellVoltage4;
            /// <summary>
            /// Current
            /// </summary>
            public UInt16 Current;
            /// <summary>
            /// CycleCount
            /// </summary>
            public UInt16 CycleCount;
            /// <summary>
            /// DesignCapacity
            /// </summary>
            public UInt16 DesignCapacity;
            /// <summary>
            /// DesignVoltage
            /// </summary>
            public UInt16 DesignVoltage;
            /// <summary>
            /// FullChargeCapacity
            /// </summary>
            public UInt16 FullChargeCapacity;
            /// <summary>
            /// MaxError
            /// </summary>
            public UInt16 MaxError;
            /// <summary>
            /// StatusWord
            /// </summary>
            public UInt16 StatusWord;
            /// <summary>
            /// Temperature
            /// </summary>
            public UInt16 Temperature;
            /// <summary>
            /// Voltage
            /// </summary>
            public UInt16 Voltage;
        }

        /// <summary>
        /// HpBatteryChargeTestLogic.
        /// </summary>
        public UInt16 HpBatteryChargeTestLogic(BatteryInfo BatteryData, Boolean ACPowerOn, UInt16 ChargeCapacity,
           Boolean ChargeTest, Boolean BatteryCharge, Boolean TempCharge, Boolean DeepDischarge, Boolean FullCharge, UInt16 BatteryCount)

        {
            // This value comes back unchanged when ChargeTest is false, so callers get 0xFF (255),
            // which is not one of the verdict codes, and nothing is logged.
            UInt16 bytemp = 0xFF;
            BatteryTestDecode LogStrings = new BatteryTestDecode();

            if (ChargeTest)
            {
                if (BatteryData.Current == 0 && (BatteryData.StatusWord & 0x0020) == 0)
                {
                    LogStrings.BatteryTestWriteLog("Battery fuse may be blown.\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_BLOWN_FUSE;
                }
                else if ((BatteryData.DesignVoltage >= 14400) && (BatteryData.DesignVoltage <= 15200)
                    && (BatteryData.Voltage < 10000) && (BatteryData.Current > 500))
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }
                else if (BatteryData.DesignVoltage == 14240 && BatteryData.Voltage < 9840 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }
                else if (BatteryData.DesignVoltage == 15400 && BatteryData.Voltage < 10200 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }
                else if (BatteryData.DesignVoltage == 15440 && BatteryData.Voltage < 10200 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }
                else if ((BatteryData.DesignVoltage >= 10800) && (BatteryData.DesignVoltage <= 11400)
                    && (BatteryData.Voltage < 7500) && (BatteryData.Current > 500))
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }
                else if (BatteryData.DesignVoltage == 10680 && BatteryData.Voltage < 7380 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }
                else if (BatteryData.DesignVoltage == 11550 && BatteryData.Voltage < 7650 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }
                else if (BatteryData.DesignVoltage == 11580 && BatteryData.Voltage < 7650 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }
                else if ((BatteryData.DesignVoltage >= 7200) && (BatteryData.DesignVoltage <= 7600)
                    && (BatteryData.Voltage < 5000) && (BatteryData.Current > 500))
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }
                else if (BatteryData.DesignVoltage == 7120 && BatteryData.Voltage < 4920 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }
                else if (BatteryData.DesignVoltage == 7700 && BatteryData.Voltage < 5100 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }
                else if (BatteryData.DesignVoltage == 7720 && BatteryData.Voltage < 5100 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }
                else if ((BatteryData.DesignVoltage >= 3600) && (BatteryData.DesignVoltage <= 3800)
                    && (BatteryData.Voltage < 2500) && (BatteryData.Current > 500))
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }
                else if (BatteryData.DesignVoltage == 3560 && BatteryData.Voltage < 2460 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }
                else if (BatteryData.DesignVoltage == 3850 && BatteryData.Voltage < 2550 && BatteryData.Current > 500)
                {
                    LogStrings.BatteryTestWriteLog("Battery trickle charge current is over upper limit. (DesignVoltage" + BatteryData.DesignVoltage.ToString() + "mV, Voltage " + BatteryData.Voltage.ToString() + " mV, Current " + BatteryData.Current.ToString() + " mA.)\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_TRICKLE_OVERCHARGE;
                }
                else if (BatteryData.Current < 10000 && (BatteryData.StatusWord & 0x0040) != 0 && (BatteryData.StatusWord & 0x0020) == 0)
                {
                    LogStrings.BatteryTestWriteLog("Battery charging current (" + BatteryData.Current.ToString() + "mA) is too small.\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_NOT_CHARGING;
                }
                else if ((BatteryData.DesignVoltage >= 14400) && (BatteryData.DesignVoltage <= 15200)
                    && (BatteryData.Voltage > 17600))
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
                else if (BatteryData.DesignVoltage == 14240 && BatteryData.Voltage > 17440)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
                else if (BatteryData.DesignVoltage == 15400 && BatteryData.Voltage > 18000)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
                else if (BatteryData.DesignVoltage == 15440 && BatteryData.Voltage > 18000)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
                else if ((BatteryData.DesignVoltage >= 10800) && (BatteryData.DesignVoltage <= 11400)
                    && (BatteryData.Voltage > 13200))
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
                else if (BatteryData.DesignVoltage == 10680 && BatteryData.Voltage > 13080)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
                else if (BatteryData.DesignVoltage == 11550 && BatteryData.Voltage > 13500)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
                else if (BatteryData.DesignVoltage == 11580 && BatteryData.Voltage > 13500)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
                else if ((BatteryData.DesignVoltage >= 7200) && (BatteryData.DesignVoltage <= 7600)
                    && (BatteryData.Voltage > 8800))
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
                else if (BatteryData.DesignVoltage == 7120 && BatteryData.Voltage > 8720)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
                else if (BatteryData.DesignVoltage == 7700 && BatteryData.Voltage > 9000)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
                else if (BatteryData.DesignVoltage == 7720 && BatteryData.Voltage > 9000)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
                else if ((BatteryData.DesignVoltage >= 3600) && (BatteryData.DesignVoltage <= 3800)
                    && (BatteryData.Voltage > 4400))
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
                else if (BatteryData.DesignVoltage == 3560 && BatteryData.Voltage > 4360)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
                else if (BatteryData.DesignVoltage == 3850 && BatteryData.Voltage > 4500)
                {
                    LogStrings.BatteryTestWriteLog("Battery Voltage (" + BatteryData.Voltage.ToString() + "mV) is over upper limit. (DesignVoltage " + BatteryData.DesignVoltage.ToString() + "mV).\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_VOLTAGE_OUT_OF_SPEC;
                }
                else
                {
                    LogStrings.BatteryTestWriteLog("Battery Charge is good.\n");
                    bytemp = (UInt16)BatteryTestResults.BATT_TEST_OK;
                }
            }
            return bytemp;
        }
    }
}
