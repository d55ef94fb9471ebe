using System;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper
{
    public static class CaslSdkHelper
    {
        private static string[] szWeekDays = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
        public static InitializationType eBiosFeatureWareantyYearDigits = InitializationType.NotInitialized;

        /// <summary>
        /// Returns 1 or 0 for the bit at position, counting from 0 at the least significant end;
        /// position past the highest set bit, and any decimal_value below 1, give 0.
        /// </summary>
        public static int GetBinaryBitValue(int decimal_value, int position)
        {
            int num;
            string str = "";
            // Builds the binary digits least significant first, so str for 6 is "011".
            while (decimal_value >= 1)
            {
                num = decimal_value / 2;
                str = str + (decimal_value % 2).ToString();
                decimal_value = num;
            }

            string temp = "";
            // Reverses the digits so temp reads most significant first, for 6 "110".
            for (int i = str.Length - 1; i >= 0; i--)
            {
                temp += str[i].ToString();
            }
            if (position <= temp.Length - 1)
            {
                // The digit is a char, so subtracting '0' turns it into 0 or 1.
                return temp[temp.Length - 1 - position] - '0';
            }
            return 0;
        }

        #region Convert Método Public

        /// <summary>
        /// Packed BCD to binary: the high nibble is tens and the low nibble units, so 0x23 gives
        /// 23. Nibbles above 9 are not rejected, so 0x1A gives 20.
        /// </summary>
        public static Byte ConvertFromBCD(Byte byteBCD)
        {
            return (Byte)((((byteBCD & 0xF0) >> 4) * 10) + (byteBCD & 0x0F));
        }

        /// <summary>
        /// Byte 0 is the maximum capacity, byte 1 the minimum and byte 2 the fast charge flag,
        /// where 0 means disabled and anything else enabled. Any exception, including a short
        /// array, leaves szXmlData untouched and returns false.
        /// </summary>
        public static bool ConvertChargingInfoDataArrayToXml(byte[] arrayData, ref string szXmlData)
        {
            bool bResult = false;

            try
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                System.Xml.XmlNode xmlNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(xmlNode);
                System.Xml.XmlNode xmlMethodNode = xmlDoc.CreateElement("GetBatteryCharginInfoOutput", "schemas-hp-com.casl");
                xmlDoc.AppendChild(xmlMethodNode);
                System.Xml.XmlNode xmlOutputNode = xmlDoc.CreateElement("Output");
                xmlMethodNode.AppendChild(xmlOutputNode);
                System.Xml.XmlNode xmlDataNode = xmlDoc.CreateElement("Data");
                xmlOutputNode.AppendChild(xmlDataNode);
                System.Xml.XmlNode xmlValueNode = xmlDoc.CreateElement("MaxCapacity");
                xmlValueNode.InnerText = Convert.ToInt32(arrayData[0]).ToString();
                xmlDataNode.AppendChild(xmlValueNode);
                xmlValueNode = xmlDoc.CreateElement("MinCapacity");
                xmlValueNode.InnerText = Convert.ToInt32(arrayData[1]).ToString();
                xmlDataNode.AppendChild(xmlValueNode);
                xmlValueNode = xmlDoc.CreateElement("FastCharge");

                if (arrayData[2] == 0)
                    xmlValueNode.InnerText = "Disabled";
                else
                    xmlValueNode.InnerText = "Enabled";
                xmlDataNode.AppendChild(xmlValueNode);

                szXmlData = xmlDoc.OuterXml;
                bResult = true;
            }
            catch{}

            return bResult;
        }

        /// <summary>
        /// Expects a document with Input/Command holding the SetMaxCapacity, SetMinCapacity and
        /// SetFastCharge flags and Input/Data holding the values. Nothing is written unless
        /// byteInputData is exactly 128 bytes. Only bytes 0 to 3 are written, and the return value
        /// is true once they are.
        /// </summary>
        public static bool ConvertChargingInfoXmlToDataArray(string xmlString, byte[] byteInputData)
        {
            bool bResult = false;

            if (!string.IsNullOrEmpty(xmlString) && (byteInputData.Length == 128))
            {
                Int32 nLIsSet = 0;
                Int32 nMaxCapacity = 0;
                Int32 nMinCapacity = 0;
                Int32 nFastCharge = 0;

                //Load XML
                System.Xml.XmlDocument block = new System.Xml.XmlDocument();
                block.XmlResolver = null;
                block.LoadXml(xmlString);

                foreach (System.Xml.XmlNode nodeMethod in block.DocumentElement.ChildNodes)
                {
                    if (nodeMethod.Name == "Input")
                    {
                        foreach (System.Xml.XmlNode nodeOuter in nodeMethod.ChildNodes)
                        {
                            if (nodeOuter.Name == "Command")
                            {
                                foreach (System.Xml.XmlNode node in nodeOuter.ChildNodes)
                                {
                                    switch (node.Name)
                                    {
                                        case "SetMaxCapacity":
                                            // Only the exact text "True" sets a flag; "true" or
                                            // "1" leaves it clear.
                                            if (node.InnerText == "True")
                                            {
                                                nLIsSet |= 0x1;
                                            }
                                            break;
                                        case "SetMinCapacity":
                                            if (node.InnerText == "True")
                                            {
                                                nLIsSet |= 0x2;
                                            }
                                            break;
                                        case "SetFastCharge":
                                            if (node.InnerText == "True")
                                            {
                                                nLIsSet |= 0x4;
                                            }
                                            break;
                                    }
                                }
                            }
                            else if (nodeOuter.Name == "Data")
                            {
                                foreach (System.Xml.XmlNode node in nodeOuter.ChildNodes)
                                {
                                    switch (node.Name)
                                    {
                                        case "MaxCapacity":
                                            try
                                            {
                                                // Text that does not parse leaves the value at 0,
                                                // which the clamp below then raises to 20.
                                                nMaxCapacity = Convert.ToInt32(node.InnerText);
                                            }
                                            catch{}
                                            break;
                                        case "MinCapacity":
                                            try
                                            {
                                                nMinCapacity = Convert.ToInt32(node.InnerText);
                                            }
                                            catch{}
                                            break;
                                        case "FastCharge":
                                            try
                                            {
                                                nFastCharge = Convert.ToInt32(node.InnerText);
                                            }
                                            catch{}
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Both capacities are clamped into 20..100 before packing, so an absent or
                // out-of-range value becomes 20 or 100.
                if (nMaxCapacity < 20)
                {
                    nMaxCapacity = 20;
                }
                if (nMaxCapacity > 100)
                {
                    nMaxCapacity = 100;
                }
                if (nMinCapacity < 20)
                {
                    nMinCapacity = 20;
                }
                if (nMinCapacity > 100)
                {
                    nMinCapacity = 100;
                }

                // Byte 0 is a mask of which fields to apply: 0x1 maximum, 0x2 minimum, 0x4 fast
                // charge. For example, setting only the maximum gives 0x01.
                byteInputData[0] = (byte)(0xFF & nLIsSet);
                byteInputData[1] = (byte)(0xFF & nMaxCapacity);
                byteInputData[2] = (byte)(0xFF & nMinCapacity);
                // Fast charge is not clamped; only its low 8 bits are kept, so 256 becomes 0.
                byteInputData[3] = (byte)(0xFF & nFastCharge);
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Byte 0 is skipped; each weekday from Sunday takes four BCD bytes (start hour, start
        /// minute, stop hour, stop minute) from byte 1, so Saturday ends at byte 28. An unset day
        /// gives an empty Timespan element.
        /// </summary>
        public static bool ConvertPowerScheduleDataArrayToXml(byte[] arrayData, ref string szXmlData)
        {
            bool bResult = false;

            try
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                System.Xml.XmlNode xmlNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(xmlNode);
                System.Xml.XmlNode xmlMethodNode = xmlDoc.CreateElement("GetPeakShiftTimesOutput", "schemas-hp-com.casl");
                xmlDoc.AppendChild(xmlMethodNode);
                System.Xml.XmlNode xmlOutputNode = xmlDoc.CreateElement("Output");
                xmlMethodNode.AppendChild(xmlOutputNode);
                System.Xml.XmlNode xmlDataNode = xmlDoc.CreateElement("Data");
                xmlOutputNode.AppendChild(xmlDataNode);

                // Day n starts at 1 + 4n, matching the layout written by
                // ConvertPowerScheduleXmlToDataArray.
                int nPosition = 1;
                for (int index = 0; index < 7; ++index)
                {
                    System.Xml.XmlNode weekday = xmlDoc.CreateElement(szWeekDays[index]);
                    xmlDataNode.AppendChild(weekday);

                    System.Xml.XmlNode timespan = xmlDoc.CreateElement("Timespan");
                    weekday.AppendChild(timespan);

                    // The OR of the four bytes equals 0xFF only when they are all 0xFF, or when
                    // their bits together make exactly 0xFF, so such a combination is also read as
                    // unset.
                    if (0xFF != (arrayData[nPosition] | arrayData[nPosition + 1] | arrayData[nPosition + 2] | arrayData[nPosition + 3]))
                    {
                        int nStartHour = ConvertFromBCD(arrayData[nPosition]);
                        int nStartMinute = ConvertFromBCD(arrayData[nPosition + 1]);
                        int nEndHour = ConvertFromBCD(arrayData[nPosition + 2]);
                        int nEndMinute = ConvertFromBCD(arrayData[nPosition + 3]);

                        System.Xml.XmlNode subTimespan = xmlDoc.CreateElement("Start");
                        subTimespan.InnerText = string.Format("{0}:{1}", nStartHour.ToString("00"), nStartMinute.ToString("00"));
                        timespan.AppendChild(subTimespan);
                        subTimespan = xmlDoc.CreateElement("Stop");
                        subTimespan.InnerText = string.Format("{0}:{1}", nEndHour.ToString("00"), nEndMinute.ToString("00"));
                        timespan.AppendChild(subTimespan);
                    }

                    nPosition = nPosition + 4;
                }

                szXmlData = xmlDoc.OuterXml;
                bResult = true;
            }
            catch{}

            return bResult;
        }

        /// <summary>
        /// Two slots per day: the first set is at bytes 1 to 28 and the second at 29 to 56, each
        /// four BCD bytes per day from Sunday, so the array must hold at least 57 bytes.
        /// </summary>
        public static bool ConvertIntelligentHibernateTimesDataArrayToXml(byte[] arrayData, ref string szXmlData)
        {
            bool bResult = false;

            try
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                System.Xml.XmlNode xmlNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(xmlNode);
                System.Xml.XmlNode xmlMethodNode = xmlDoc.CreateElement("GetIntelligentHibernateTimesOutput", "schemas-hp-com.casl");
                xmlDoc.AppendChild(xmlMethodNode);
                System.Xml.XmlNode xmlOutputNode = xmlDoc.CreateElement("Output");
                xmlMethodNode.AppendChild(xmlOutputNode);
                System.Xml.XmlNode xmlDataNode = xmlDoc.CreateElement("Data");
                xmlOutputNode.AppendChild(xmlDataNode);

                int nPosition1 = 1;
                // The second set starts right after the seven four-byte first slots: 1 + 7 * 4 =
                // 29.
                int nPosition2 = 29;
                for (int index = 0; index < 7; ++index)
                {
                    System.Xml.XmlNode weekday = xmlDoc.CreateElement(szWeekDays[index]);
                    xmlDataNode.AppendChild(weekday);

                    System.Xml.XmlNode timespan = xmlDoc.CreateElement("Timespan");
                    weekday.AppendChild(timespan);

                    AppendTimeSpanNode(arrayData, xmlDoc, nPosition1, timespan);
                    AppendTimeSpanNode(arrayData, xmlDoc, nPosition2, timespan);

                    nPosition1 = nPosition1 + 4;
                    nPosition2 = nPosition2 + 4;
                }

                szXmlData = xmlDoc.OuterXml;
                bResult = true;
            }
            catch{}

            return bResult;
        }

        /// <summary>
        /// Same layout and output as the hibernate times, under a different root element name.
        /// </summary>
        public static bool ConvertIntelligentChargeSchedulerDataArrayToXml(byte[] arrayData, ref string szXmlData)
        {
            bool bResult = false;

            try
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                System.Xml.XmlNode xmlNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(xmlNode);
                System.Xml.XmlNode xmlMethodNode = xmlDoc.CreateElement("GetIntelligentChargeSchedulerOutput", "schemas-hp-com.casl");
                xmlDoc.AppendChild(xmlMethodNode);
                System.Xml.XmlNode xmlOutputNode = xmlDoc.CreateElement("Output");
                xmlMethodNode.AppendChild(xmlOutputNode);
                System.Xml.XmlNode xmlDataNode = xmlDoc.CreateElement("Data");
                xmlOutputNode.AppendChild(xmlDataNode);

                int nPosition1 = 1;
                int nPosition2 = 29;
                for (int index = 0; index < 7; ++index)
                {
                    System.Xml.XmlNode weekday = xmlDoc.CreateElement(szWeekDays[index]);
                    xmlDataNode.AppendChild(weekday);

                    System.Xml.XmlNode timespan = xmlDoc.CreateElement("Timespan");
                    weekday.AppendChild(timespan);

                    AppendTimeSpanNode(arrayData, xmlDoc, nPosition1, timespan);
                    AppendTimeSpanNode(arrayData, xmlDoc, nPosition2, timespan);

                    nPosition1 = nPosition1 + 4;
                    nPosition2 = nPosition2 + 4;
                }

                szXmlData = xmlDoc.OuterXml;
                bResult = true;
            }
            catch{}

            return bResult;
        }

        #region Private Methods

        /// <summary>
        /// Writes Start1/Stop1 for offsets in the first set and Start2/Stop2 from offset 29 on; a
        /// slot whose four bytes OR to 0xFF is left out.
        /// </summary>
        private static void AppendTimeSpanNode(byte[] arrayData, XmlDocument doc, int set, XmlNode timespanNode)
        {
            if(0xFF != (arrayData[set] | arrayData[set + 1] | arrayData[set + 2] | arrayData[set + 3]))
            {
                int nStartHour = ConvertFromBCD(arrayData[set]);
                int nStartMinute = ConvertFromBCD(arrayData[set + 1]);
                int nEndHour = ConvertFromBCD(arrayData[set + 2]);
                int nEndMinute = ConvertFromBCD(arrayData[set + 3]);

                // The offset alone tells which slot is meant, so callers must keep the second set
                // starting at 29.
                if(set < 29)
                {
					 System.Xml.XmlNode subTimespan = doc.CreateElement("Start1");
                     subTimespan.InnerText = string.Format("{0}:{1}", nStartHour.ToString("00"), nStartMinute.ToString("00"));
					 timespanNode.AppendChild(subTimespan);
                     subTimespan = doc.CreateElement("Stop1");
                     subTimespan.InnerText = string.Format("{0}:{1}", nEndHour.ToString("00"), nEndMinute.ToString("00"));
					 timespanNode.AppendChild(subTimespan);
				}
				else
				{
                     System.Xml.XmlNode subTimespan = doc.CreateElement("Start2");
                     subTimespan.InnerText = string.Format("{0}:{1}", nStartHour.ToString("00"), nStartMinute.ToString("00"));
					 timespanNode.AppendChild(subTimespan);
                     subTimespan = doc.CreateElement("Stop2");
                     subTimespan.InnerText = string.Format("{0}:{1}", nEndHour.ToString("00"), nEndMinute.ToString("00"));
					 timespanNode.AppendChild(subTimespan);
				}
            }		
        }

        #endregion


        /// <summary>
        /// Reverse of the power schedule read: the whole buffer after byte 0 is reset to 0xFF
        /// (unset) and each day found with a valid Start and Stop is written as four BCD bytes.
        /// Returns false on a bad time, a short buffer or a parse failure; days written before the
        /// failure stay in the buffer.
        /// </summary>
        public static bool ConvertPowerScheduleXmlToDataArray(string xmlString, byte[] byteInputData)
        {
            bool bResult = true;
            try
            {
                // 29 bytes is the length byte plus 7 days of 4 bytes each.
                if (!string.IsNullOrEmpty(xmlString) && (byteInputData.Length >= 29))
                {
                    // Byte 0 is written as 29, the byte count of the day area plus the length byte
                    // itself.
                    byteInputData[0] = (byte)(29);
                    int nInnerPosition = 0;

                    nInnerPosition = 1;
                    while (nInnerPosition < byteInputData.Length)
                    {
                        byteInputData[nInnerPosition] = (byte)(0xFF);
                        nInnerPosition++;
                    }

                    nInnerPosition = 1;

                    XmlDocument xml_document = new XmlDocument();
                    xml_document.XmlResolver = null;
                    xml_document.LoadXml(xmlString);
                    // Takes the first child of the first child of the root as the day container,
                    // for example Input/Data, by position rather than by name.
                    XmlNode node = xml_document.DocumentElement.ChildNodes[0].ChildNodes[0];
                    for (int index = 0; index < 7; ++index)
                    {
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            if (child.Name == szWeekDays[index])
                            {
                                XmlNode subChild = child.ChildNodes[0];

                                // A day with an empty Timespan, or without both Start and Stop,
                                // keeps its 0xFF bytes and is not an error.
                                if (subChild.ChildNodes.Count <= 0)
                                {
                                    break;
                                }

                                string szStart = string.Empty;
                                string szEnd = string.Empty;
                                foreach (XmlNode timeChild in subChild.ChildNodes)
                                {
                                    switch (timeChild.Name)
                                    {
                                        case "Start":
                                            szStart = timeChild.InnerText;
                                            break;
                                        case "Stop":
                                            szEnd = timeChild.InnerText;
                                            break;
                                    }
                                }

                                if (string.IsNullOrEmpty(szStart) || string.IsNullOrEmpty(szEnd))
                                {
                                    break;
                                }

                                {
                                    {
                                        string[] timeArrayStart = szStart.Split(new char[] { ':' });
                                        string[] timeArrayEnd = szEnd.Split(new char[] { ':' });

                                        if ((timeArrayStart.Length == 2) && (timeArrayEnd.Length == 2))
                                        {
                                            try
                                            {
                                                int nStartHour = Convert.ToInt32(timeArrayStart[0]);
                                                int nStartMinute = Convert.ToInt32(timeArrayStart[1]);
                                                int nEndHour = Convert.ToInt32(timeArrayEnd[0]);
                                                int nEndMinute = Convert.ToInt32(timeArrayEnd[1]);

                                                // Hours must be 0..23 and minutes 0..59; otherwise
                                                // the day stays 0xFF and the result is false.
                                                if (nStartHour < 24 && nStartHour >= 0 && nStartMinute >= 0 && nStartMinute < 60 && nEndHour < 24 && nEndHour >= 0 && nEndMinute >= 0 && nEndMinute < 60)
                                                {
                                                    // Packs a decimal number as BCD, 17 becoming 0x17,
                                                    // the inverse of ConvertFromBCD.
                                                    byteInputData[nInnerPosition] = (byte)(((nStartHour / 10) << 4) + (nStartHour % 10));
                                                    byteInputData[nInnerPosition + 1] = (byte)(((nStartMinute / 10) << 4) + (nStartMinute % 10));
                                                    byteInputData[nInnerPosition + 2] = (byte)(((nEndHour / 10) << 4) + (nEndHour % 10));
                                                    byteInputData[nInnerPosition + 3] = (byte)(((nEndMinute / 10) << 4) + (nEndMinute % 10));
                                                }
                                                else
                                                {
                                                    bResult = false;
                                                }
                                            }
                                            catch
                                            {
                                                bResult = false;
                                            }

                                            // Only the first element matching a day name is used;
                                            // later duplicates are ignored.
                                            break;
                                        }
                                        else
                                        {
                                            bResult = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Advances to the next day even when that day was missing from the XML, so
                        // every day keeps its fixed offset.
                        nInnerPosition = nInnerPosition + 4;
                    }
                }
                else
                {
                    bResult = false;
                }
            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }
        
        /// <summary>
        /// Writes both slots per day: the first at 1 + 4n and the second at 29 + 4n. Byte 0 is 57,
        /// the length byte plus 14 four-byte slots.
        /// </summary>
        public static bool ConvertIntelligentHibernateTimesXmlToDataArray(string xmlString, byte[] byteInputData)
        {
            bool success = true;
            try
            {
                // The check only asks for 29 bytes, but the second slots reach byte 56, so a
                // shorter buffer throws and the method returns false.
                if (!string.IsNullOrEmpty(xmlString) && (byteInputData.Length >= 29))
                {
                    byteInputData[0] = (byte)(57);
                    int stStart1 = 0;
                    int stStart2 = 0;

                    int i;
                    for (i = 1; i < byteInputData.Length; ++i)
                    {
                        byteInputData[i] = (byte)(0xFF);
                    }

                    stStart1 = 1;
                    stStart2 = 29;

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(xmlString);
                    XmlNode node = xmlDoc.DocumentElement.ChildNodes[0].ChildNodes[0];
                    for (i = 0; i < 7; ++i)
                    {
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            if (child.Name == szWeekDays[i])
                            {
                                foreach (XmlNode subChild in child.ChildNodes)
                                {
                                    if (subChild.ChildNodes.Count > 0)
                                    {
                                        string start1 = string.Empty;
                                        string stop1 = string.Empty;
                                        string start2 = string.Empty;
                                        string stop2 = string.Empty;
                                        foreach (XmlNode timeChild in subChild.ChildNodes)
                                        {
                                            switch (timeChild.Name)
                                            {
                                                case "Start1":
                                                    start1 = timeChild.InnerText;
                                                    break;
                                                case "Stop1":
                                                    stop1 = timeChild.InnerText;
                                                    break;
                                                case "Start2":
                                                    start2 = timeChild.InnerText;
                                                    break;
                                                case "Stop2":
                                                    stop2 = timeChild.InnerText;
                                                    break;
                                            }
                                        }

                                        success &= UpdateByteInputData(stStart1, start1, stop1, byteInputData);
                                        // Both results are combined, so a failure in either slot
                                        // of any day shows in the return value.
                                        success &= UpdateByteInputData(stStart2, start2, stop2, byteInputData);
                                    }
                                }
                                // Only the first element matching the day name is read.
                                break;
                            }
                        }
                        stStart1 = stStart1 + 4;
                        stStart2 = stStart2 + 4;
                    }
                }
                else
                {
                    success = false;
                }
            }
            catch
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Same as the hibernate times conversion, feeding the charge scheduler layout.
        /// </summary>
        public static bool ConvertIntelligentChargeSchedulerXmlToDataArray(string xmlString, byte[] byteInputData)
        {
            bool success = true;
            try
            {
                if (!string.IsNullOrEmpty(xmlString) && (byteInputData.Length >= 29))
                {
                    byteInputData[0] = (byte)(57);
                    int stStart1 = 0;
                    int stStart2 = 0;

                    int i;
                    for (i = 1; i < byteInputData.Length; ++i)
                    {
                        byteInputData[i] = (byte)(0xFF);
                    }

                    stStart1 = 1;
                    stStart2 = 29;

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(xmlString);
                    XmlNode node = xmlDoc.DocumentElement.ChildNodes[0].ChildNodes[0];
                    for (i = 0; i < 7; ++i)
                    {
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            if (child.Name == szWeekDays[i])
                            {
                                foreach (XmlNode subChild in child.ChildNodes)
                                {
                                    if (subChild.ChildNodes.Count > 0)
                                    {
                                        string start1 = string.Empty;
                                        string stop1 = string.Empty;
                                        string start2 = string.Empty;
                                        string stop2 = string.Empty;
                                        foreach (XmlNode timeChild in subChild.ChildNodes)
                                        {
                                            switch (timeChild.Name)
                                            {
                                                case "Start1":
                                                    start1 = timeChild.InnerText;
                                                    break;
                                                case "Stop1":
                                                    stop1 = timeChild.InnerText;
                                                    break;
                                                case "Start2":
                                                    start2 = timeChild.InnerText;
                                                    break;
                                                case "Stop2":
                                                    stop2 = timeChild.InnerText;
                                                    break;
                                            }
                                        }

                                        success &= UpdateByteInputData(stStart1, start1, stop1, byteInputData);
                                        // As above, both results are combined, so an earlier
                                        // failure is kept.
                                        success &= UpdateByteInputData(stStart2, start2, stop2, byteInputData);
                                    }
                                }
                                break;
                            }
                        }
                        
                        stStart1 = stStart1 + 4;
                        stStart2 = stStart2 + 4;
                    }
                }
                else
                {
                    success = false;
                }
            }
            catch
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Writes one slot of four BCD bytes at set. A missing start or stop counts as success and
        /// leaves the slot untouched; a malformed or out-of-range time returns false.
        /// </summary>
        private static bool UpdateByteInputData(int set, string szStart, string szStop, byte[] byteInputData)
        {
            if (!string.IsNullOrEmpty(szStart) && !string.IsNullOrEmpty(szStop))
            {
                string[] timeArrayStart = szStart.Split(new char[] { ':' });
                string[] timeArrayEnd = szStop.Split(new char[] { ':' });

                if ((timeArrayStart.Length == 2) && (timeArrayEnd.Length == 2))
                {
                    try
                    {
                        int nStartHour = Convert.ToInt32(timeArrayStart[0]);
                        int nStartMinute = Convert.ToInt32(timeArrayStart[1]);
                        int nEndHour = Convert.ToInt32(timeArrayEnd[0]);
                        int nEndMinute = Convert.ToInt32(timeArrayEnd[1]);

                        if (nStartHour < 24 && nStartHour >= 0 && nStartMinute >= 0 && nStartMinute < 60 && nEndHour < 24 && nEndHour >= 0 && nEndMinute >= 0 && nEndMinute < 60)
                        {
                            byteInputData[set] = (byte)(((nStartHour / 10) << 4) + (nStartHour % 10));
                            byteInputData[set + 1] = (byte)(((nStartMinute / 10) << 4) + (nStartMinute % 10));
                            byteInputData[set + 2] = (byte)(((nEndHour / 10) << 4) + (nEndHour % 10));
                            byteInputData[set + 3] = (byte)(((nEndMinute / 10) << 4) + (nEndMinute % 10));
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads ASCII digits: YYMMDD with the century taken as 20 by default, or YYYYMMDD when the
        /// year format is four digits. For example, "250131" gives 2025-01-31, formatted as a short
        /// date in the current culture.
        /// </summary>
        public static bool ConvertWarrantyArrayToString(byte[] arrayData, ref string szWarranty)
        {
            bool bResult = false;
            // Seeding nYear with 20 and then appending two digits gives 20YY; for example, digits
            // 2 and 5 give 2025.
            int nYear = 20;
            int nCount = 2;

            if (eBiosFeatureWareantyYearDigits == InitializationType.FourDigitsYear)
            {
               nCount = 4;
               nYear = 0;
            }

            int index = 0;
            for (index = 0; index < nCount; ++index)
            {
                // Subtracting '0' turns an ASCII digit into its value; non-digit bytes give
                // out-of-range values instead of an error.
                nYear = nYear * 10 + arrayData[index] - '0';
            }
            int nMonth = (arrayData[index++] - '0');
            nMonth = nMonth * 10 + (arrayData[index++] - '0');
            int nDay = (arrayData[index++] - '0');
            nDay = nDay * 10 + (arrayData[index++] - '0');

            // An all-zero date means no warranty date and returns false. An invalid month or day
            // makes the DateTime constructor throw, which also returns false.
            if (nYear != 0 && nMonth != 0 && nDay != 0)
            {
                try
                {
                    DateTime date = new DateTime(nYear, nMonth, nDay);
                    szWarranty = date.ToString("d");
                    bResult = true;
                }
                catch
                { }
            }

            return bResult;
        }

        /// <summary>
        /// The string is parsed with the current culture. In two-digit mode only the year within
        /// the century is stored, so the century is lost and comes back as 20 on read.
        /// </summary>
        public static bool ConvertWarrantyDateStringToDataArray(string szWarranty, byte[] byteInputData)
        {
            bool bResult = false;
            try
            {
                DateTime date = DateTime.Parse(szWarranty);
                int nYear = date.Year;
                int nMonth = date.Month;
                int nDay = date.Day;
                bool isFourDigits = true;

                if (eBiosFeatureWareantyYearDigits == InitializationType.TwoDigitsYear)
                {
                    nYear = nYear % 100;
                    isFourDigits = false;
                }

                // With the year format still NotInitialized, IsValidWarrantyYear returns false, so
                // nothing is written until that format has been set.
                if (IsValidWarrantyYear(nYear) && ((nMonth >= 1) && (nMonth <= 12)) && ((nDay >= 1) && (nDay <= 31)))
                {
                    // Date Format (YYMMDD)
                    int nLInnerIndex = 0;
                    // Four-digit years write the century first, so the buffer takes 8 bytes
                    // instead of 6.
                    if (isFourDigits)
                    {
                        int nTemp = (nYear / 100);
                        byteInputData[nLInnerIndex++] = (byte)(0xFF & (nTemp / 10 + '0'));
                        byteInputData[nLInnerIndex++] = (byte)(0xFF & (nTemp % 10 + '0'));
                        nYear = nYear % 100;
                    }

                    byteInputData[nLInnerIndex++] = (byte)(0xFF & (nYear / 10 + '0'));
                    byteInputData[nLInnerIndex++] = (byte)(0xFF & (nYear % 10 + '0'));
                    byteInputData[nLInnerIndex++] = (byte)(0xFF & (nMonth / 10 + '0'));
                    byteInputData[nLInnerIndex++] = (byte)(0xFF & (nMonth % 10 + '0'));
                    byteInputData[nLInnerIndex++] = (byte)(0xFF & (nDay / 10 + '0'));
                    byteInputData[nLInnerIndex++] = (byte)(0xFF & (nDay % 10 + '0'));
                    bResult = true;
                }
            }
            catch
            { }

            return bResult;
        }

        /// <summary>
        /// Returns true only when the year format is known: four-digit mode accepts any
        /// non-negative year, two-digit mode 0..99, and any other state rejects every year.
        /// </summary>
        private static bool IsValidWarrantyYear(int nYear)
        {
            bool result = false;
            if (eBiosFeatureWareantyYearDigits == InitializationType.FourDigitsYear)
            {
                if (nYear >= 0)
                {
                    result = true;
                }
            }
            else
            {
                if (eBiosFeatureWareantyYearDigits == InitializationType.TwoDigitsYear)
                {
                    if (nYear < 0 || nYear > 99)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Fixed layout: fourteen little-endian UInt16 values at bytes 0 to 27, then ASCII text of
        /// 16 bytes for the serial, 18 for the manufacturer and 16 for the CT label. The array must
        /// hold at least 78 bytes.
        /// </summary>
        public static bool ConvertBatteryInfoArrayToXml(byte[] arrayData, ref string szXmlData)
        {
            bool bResult = false;

            try
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                System.Xml.XmlNode xmlNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(xmlNode);
                System.Xml.XmlNode xmlMethodNode = xmlDoc.CreateElement("GetBatteryInfoOutput", "schemas-hp-com.casl");
                xmlDoc.AppendChild(xmlMethodNode);
                System.Xml.XmlNode xmlOutputNode = xmlDoc.CreateElement("Output");
                xmlMethodNode.AppendChild(xmlOutputNode);
                System.Xml.XmlNode xmlDataNode = xmlDoc.CreateElement("Data");
                xmlOutputNode.AppendChild(xmlDataNode);

                // BitConverter uses the machine byte order, which matches this little-endian
                // layout only on little-endian hosts.
                ushort temp = BitConverter.ToUInt16(arrayData, 0);
                System.Xml.XmlNode xmlValueNode = xmlDoc.CreateElement("DesignCapacity");
                xmlValueNode.InnerText = temp.ToString();
                xmlDataNode.AppendChild(xmlValueNode);

                temp = BitConverter.ToUInt16(arrayData, 2);
                xmlValueNode = xmlDoc.CreateElement("LastFullChargeCapacity");
                xmlValueNode.InnerText = temp.ToString();
                xmlDataNode.AppendChild(xmlValueNode);

                temp = BitConverter.ToUInt16(arrayData, 4);
                xmlValueNode = xmlDoc.CreateElement("RemainingCapacity");
                xmlValueNode.InnerText = temp.ToString();
                xmlDataNode.AppendChild(xmlValueNode);

                temp = BitConverter.ToUInt16(arrayData, 6);
                xmlValueNode = xmlDoc.CreateElement("MaxError");
                xmlValueNode.InnerText = temp.ToString();
                xmlDataNode.AppendChild(xmlValueNode);

                temp = BitConverter.ToUInt16(arrayData, 8);
                xmlValueNode = xmlDoc.CreateElement("CycleCount");
                xmlValueNode.InnerText = temp.ToString();
                xmlDataNode.AppendChild(xmlValueNode);

                temp = BitConverter.ToUInt16(arrayData, 10);
                xmlValueNode = xmlDoc.CreateElement("Temperature");
                xmlValueNode.InnerText = temp.ToString();
                xmlDataNode.AppendChild(xmlValueNode);

                temp = BitConverter.ToUInt16(arrayData, 12);
                xmlValueNode = xmlDoc.CreateElement("Voltage");
                xmlValueNode.InnerText = temp.ToString();
                xmlDataNode.AppendChild(xmlValueNode);

                temp = BitConverter.ToUInt16(arrayData, 14);
                // Read as unsigned, so a negative current comes out as a large value; for example,
                // 0xFFFF reads as 65535.
                xmlValueNode = xmlDoc.CreateElement("Current");
                xmlValueNode.InnerText = temp.ToString();
                xmlDataNode.AppendChild(xmlValueNode);

                temp = BitConverter.ToUInt16(arrayData, 16);
                xmlValueNode = xmlDoc.CreateElement("DesignVoltage");
                xmlValueNode.InnerText = temp.ToString();
                xmlDataNode.AppendChild(xmlValueNode);

                temp = BitConverter.ToUInt16(arrayData, 18);
                xmlValueNode = xmlDoc.CreateElement("StatusWord");
                xmlValueNode.InnerText = temp.ToString();
                xmlDataNode.AppendChild(xmlValueNode);

                temp = BitConverter.ToUInt16(arrayData, 20);
                xmlValueNode = xmlDoc.CreateElement("CellVoltage1");
                xmlValueNode.InnerText = temp.ToString();
                xmlDataNode.AppendChild(xmlValueNode);

                temp = BitConverter.ToUInt16(arrayData, 22);
                xmlValueNode = xmlDoc.CreateElement("CellVoltage2");
                xmlValueNode.InnerText = temp.ToString();
                xmlDataNode.AppendChild(xmlValueNode);

                temp = BitConverter.ToUInt16(arrayData, 24);
                xmlValueNode = xmlDoc.CreateElement("CellVoltage3");
                xmlValueNode.InnerText = temp.ToString();
                xmlDataNode.AppendChild(xmlValueNode);

                temp = BitConverter.ToUInt16(arrayData, 26);
                xmlValueNode = xmlDoc.CreateElement("CellVoltage4");
                xmlValueNode.InnerText = temp.ToString();
                xmlDataNode.AppendChild(xmlValueNode);

                string szData = System.Text.Encoding.ASCII.GetString(arrayData, 28, 16);
                xmlValueNode = xmlDoc.CreateElement("SerialNumber");
                // Only NUL padding is trimmed; spaces are kept.
                xmlValueNode.InnerText = szData.Trim(new char[] { '\0' });
                xmlDataNode.AppendChild(xmlValueNode);

                szData = System.Text.Encoding.ASCII.GetString(arrayData, 44, 18);
                xmlValueNode = xmlDoc.CreateElement("Manufacturer");
                xmlValueNode.InnerText = szData.Trim(new char[] { '\0' });
                xmlDataNode.AppendChild(xmlValueNode);

                szData = System.Text.Encoding.ASCII.GetString(arrayData, 62, 16);
                xmlValueNode = xmlDoc.CreateElement("CTLabel");
                // Keeps at most the first 14 characters; a shorter label is kept whole.
                szData = szData.Trim(new char[] { '\0' });
                xmlValueNode.InnerText = szData.Substring(0, Math.Min(14, szData.Length));
                xmlDataNode.AppendChild(xmlValueNode);

                szXmlData = xmlDoc.OuterXml;
                bResult = true;
            }
            catch{}

            return bResult;
        }

        /// <summary>
        /// Builds a 32-bit value from bytes 0 to 3, least significant first; for example, 78 56 34
        /// 12 gives 0x12345678.
        /// </summary>
        public static bool ConvertByteToWord(byte[] arrayData, ref ulong ulWord)
        {
            bool bResult = false;

            try
            {
               ulWord = arrayData[3];
               ulWord = ulWord << 8;
               ulWord = ulWord | arrayData[2];
               ulWord = ulWord << 8;
               ulWord = ulWord | arrayData[1];
               ulWord = ulWord << 8;
               ulWord = ulWord | arrayData[0];
               bResult = true;
            }
            catch
            {
            }

            return bResult;
        }

        /// <summary>
        /// Inverse of ConvertByteToWord: writes only the low 32 bits, least significant byte first,
        /// and ignores any higher bits.
        /// </summary>
        public static bool ConvertWordToBytes(ulong ulWord, byte[] arrayData)
        {
            bool bResult = false;

            try
            {
               arrayData[0] = (byte)(ulWord & 0xFF);
               arrayData[1] = (byte)((ulWord & 0xFF00) >> 8);
               arrayData[2] = (byte)((ulWord & 0xFF0000) >> 16);
               arrayData[3] = (byte)((ulWord & 0xFF000000) >> 24);
               bResult = true;
            }
            catch
            {
            }

            return bResult;
        }


        /// <summary>
        /// Asks the BIOS for its feature bytes and reports four-digit warranty years when bit 0x10
        /// of byte 1 is set. Blocks the caller until the command finishes.
        /// </summary>
        public static bool GetFeatureWarrantyYearDigits(ref bool bIsFourDigitsYear)
        {
            bool bResult = false;
            bIsFourDigitsYear = false;

            try
            {
                Task<JObject> jObjectTask = Task.Run(async () =>
                {
                     int nToolBIOSGUID = 1;

                     int nToolAction = 13; // toolActionGetFeatureByte

                     int nBIOSSelect = 0;

                     byte[] InputData = null;

                     const int WMI_DATA_SIZE = 128;
                     return await Ixvevo.Bridge.Client.SDKs.WMISDK.WMIHelper.ExecuteBiosWmiCommandAsync(nToolBIOSGUID, nToolAction, nBIOSSelect, InputData, WMI_DATA_SIZE);
                });
 
                jObjectTask.Wait(); 
                // A nonzero return code returns false and leaves the flag false.
                if (jObjectTask.Result["returnCode"].ToObject<int>() == 0)
                {
                    byte[] byteOutputData = new byte[128];
                
                    // Extract FeatureByte
                    byteOutputData = jObjectTask.Result["returnData"].ToObject<byte[]>();
                
                    // Check Four Digits Year
                    if ((byteOutputData[1] & 0x10) != 0)
                    {
                        bIsFourDigitsYear = true;
                    }
                
                    bResult = true;
                }
            }
            catch
            {}

            return bResult;
        }

        /// <summary>
        /// Maps the privacy panel status byte to a name; any value outside the listed codes maps to
        /// "Invalid".
        /// </summary>
        public static string ConvertPrivacyPanelStateToString(int nState)
        {
            string szState = string.Empty;

            switch (nState)
            {
                case 0x00:
                    szState = "None";
                    break;
                case 0xFA:
                    szState = "Unsupported";
                    break;
                case 0xFB:
                    szState = "FSVDisabled";
                    break;
                case 0xFC:
                    szState = "FSVEnabled";
                    break;
                case 0xFD:
                    szState = "Max";
                    break;
                case 0xFE:
                    szState = "On";
                    break;
                case 0xFF:
                    szState = "Off";
                    break;
                default:
                    szState = "Invalid";
                    break;
            }

            return szState;
        }
        #endregion
    }
}
