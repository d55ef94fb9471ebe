using System;
using System.Collections.Generic;
using System.Linq;

namespace com.hp.dfm.biosalias
{
    /// <summary>
    /// Utility class for aliasing 
    /// </summary>
    public static class AliasUtils
    {
        private static CollectionOf<BiosSetting> m_systemSettings = null;
        private static CollectionOf<AliasSetting> m_aliasSettings = null;

        /// <summary>
        /// Static constructor
        /// </summary>
        static AliasUtils()
        {
            Global.Log.TraceIn();

            Builder builder = new Builder("system");
            try
            {
                m_systemSettings = builder.FromSystem(false, true, false);
            }
            catch (Exception exp)
            {
                Global.Log.TraceIn("Exception: '{0}'", exp);
            }
            
            m_aliasSettings = builder.FromEmbeddedAliasFile(true);

            Global.Log.TraceOut();
         }

        /// <summary>
        /// To get the actual setting name appropriate to alias name
        /// </summary>
        /// <param name="sAliasName">Contains passed alias setting name.</param>
        /// <returns>Returns actual setting name for passed alias setting name.</returns>
        public static string GetActualSettingName(string sAliasName)
        {
            Global.Log.TraceIn("Alias name = '{0}'", sAliasName);
            var sSettingName = sAliasName;

             #region search the sAliasName, if found the mapping

            AliasSetting aliasSetting =
                m_aliasSettings.Where(p => String.Compare(p.Name, sAliasName, true) == 0).FirstOrDefault();

            if(aliasSetting != null)
            {
                 #region the sAliasName is found, and find the actual setting

                foreach (var val in aliasSetting.Settings)
                {
                    BiosSetting bs = 
                        m_systemSettings == null ? null :
                        m_systemSettings.Where(ss => String.Compare(ss.Name, val.Name, true) == 0).FirstOrDefault();
                    
                    if(bs != null)
                    {
                        sSettingName = bs.Name;
                        break;
                    }
                    else
                    {
                        Global.Log.Verbose("The aliasSetting.Name = '{0}', not found in the current system", val.Name);
                    }
                }

                #endregion
            }
            else
            {
                Global.Log.Verbose("The sAliasName = '{0}', not found in the alias data", sAliasName);
            }

            #endregion

            Global.Log.TraceOut("Actual name = '{0}'", sSettingName);

            return sSettingName;
         }
        
        //Keeps the setup password out of the log
        public static string LoggableValue(string sAliasName, string sAliasValue)
        {
            if (string.IsNullOrEmpty(sAliasName))
            {
                return sAliasValue;
            }
            return sAliasName == "Setup Password" || GetActualSettingName(sAliasName) == "Setup Password" ? "********" : sAliasValue;
        }

        /// <summary>
        /// To get the actual setting value list appropriate value to alias setting value
        /// </summary>
        /// <param name="sAliasName">Passed alias setting name</param>
        /// <param name="sAliasValue">Alias setting value appropriate to passed alias setting name</param>
        /// <returns>List of actual setting value appropriate to given alias setting value</returns>
        public static List<string> GetActualSettingValueList(string sAliasName, string sAliasValue)
        {
            Global.Log.TraceIn("GetActualSettingValueList(), sAliasName = '{0}' and sAliasValue = '{1}'", sAliasName, LoggableValue(sAliasName, sAliasValue));
            
            //In some cases there can be more than 1 actual vaue for a given alias value
            List<string> ListofActualSettingValues = new List<string>();
            
            #region search the sAliasName, if found the mapping

            AliasSetting aliasSetting =
                m_aliasSettings.Where(p => String.Compare(p.Name, sAliasName, true) == 0).FirstOrDefault();

            if(aliasSetting != null)
            {   //aliasSetting.Settings[0] - there can be more than one setting per alias
                #region fetch for actual setting value corresponding to passed alias setting value

                if (aliasSetting.Settings[0].Type == DatatypeEnumeration.@string ||
                    aliasSetting.Settings[0].Type == DatatypeEnumeration.password ||
                    aliasSetting.Settings[0].Type == DatatypeEnumeration.@int)
                {   //Actual value is same as Alias value for string and password type settings
                    ListofActualSettingValues.Add(sAliasValue);
                    Global.Log.Verbose("GetActualSettingValueList(), setting alias value as actual value");
                }
                else if (aliasSetting.Settings[0].Type == DatatypeEnumeration.list ||
                        aliasSetting.Settings[0].Type == DatatypeEnumeration.@enum)
                {
                    foreach (var val in aliasSetting.Settings[0].Values)
                    {
                        Global.Log.Verbose("GetActualSettingValueList(), val.Name = '{0}', val.Values.ToString = '{1}'", val.Name, val.Values.ToString());
                        if (val.Name == sAliasValue)
                        {
                            foreach (var nativeval in val.Values)
                            {    
                                ListofActualSettingValues.Add(nativeval);
                                Global.Log.Verbose("GetActualSettingValueList(), Found sAliasName = '{0}', sAliasValue = '{1}', nativeval = '{2}'", sAliasName, sAliasValue, nativeval);
                            }
                            break;
                        }
                    }
                }
                else
                {
                    Global.Log.Error("GetActualSettingValueList(), Its none of the possible setting type");
                }

                #endregion
            }
            else
            {
                Global.Log.Verbose("The sAliasName = '{0}', not found in the alias data", sAliasName);
            }

            #endregion

            if (ListofActualSettingValues.Count <= 0)
            {
                ListofActualSettingValues.Add(sAliasValue);
                Global.Log.Verbose("GetActualSettingValueList(), actual setting value is not found, hence set alias value = '{0}' as actual value = '{1}'", LoggableValue(sAliasName, sAliasValue), LoggableValue(sAliasName, sAliasValue));
            }

            Global.Log.TraceOut("GetActualSettingValueList(), Actual setting value = '{0}'", ListofActualSettingValues);
            return ListofActualSettingValues;      
        }
        
        /// <summary>
        /// To get the actual setting value as per alias setting value
        /// Note: Use GetActualSettingValueList(), in some case there can be more than 1 actual vaue for a given alias value
        /// </summary>
        /// <param name="sAliasName">Passed alias setting name</param>
        /// <param name="sAliasValue">Alias setting value appropriate to passed alias setting name</param>
        /// <returns>Actual setting value appropriate to given alias setting value</returns>
        public static string GetActualSettingValue(string sAliasName, string sAliasValue)
        {
            Global.Log.TraceIn("Alias setting name = '{0}'; value = '{1}'", sAliasName, sAliasValue);
            var sSettingValue = sAliasValue;

            Global.Log.TraceOut("Actual setting value = '{0}'", sSettingValue);

            return sSettingValue;
        }

        /// <summary>
        /// To get the alias setting value as per actual setting value
        /// </summary>
        /// <param name="sAliasName">Passed alias setting name</param>
        /// <param name="sActualSettingValue">Actual setting value appropriate to passed setting name</param>
        /// <returns>alias setting value appropriate to given actual setting value</returns>
        public static string GetAliasSettingValue(string sAliasName, string sActualSettingValue)
        {
            Global.Log.TraceIn("GetAliasSettingValue(), sAliasName = '{0}' and sActualSettingValue = '{1}'", sAliasName, sActualSettingValue);
            var sAliasSettingValue = string.Empty;

            #region search the sAliasName, if found the mapping

            AliasSetting aliasSetting =
                m_aliasSettings.Where(p => String.Compare(p.Name, sAliasName, true) == 0).FirstOrDefault();

            if (aliasSetting != null)
            {
                #region fetch the sAliasSettingValue corresponding to sActualSettingValue

                if (aliasSetting.Settings[0].Type == DatatypeEnumeration.@string ||
                    aliasSetting.Settings[0].Type == DatatypeEnumeration.password ||
                    aliasSetting.Settings[0].Type == DatatypeEnumeration.@int)
                {   //Actual value is same as Alias value for string and password type settings
                    sAliasSettingValue = sActualSettingValue;
                    Global.Log.Verbose("GetActualSettingValueList(), setting actual value as alias value");
                }
                else if (aliasSetting.Settings[0].Type == DatatypeEnumeration.list ||
                        aliasSetting.Settings[0].Type == DatatypeEnumeration.@enum)
                {
                    bool bFgFound = false;
                    foreach (var val in aliasSetting.Settings[0].Values)
                    {
                        foreach (var nativeval in val.Values)
                        {
                            if (nativeval == sActualSettingValue)
                            {
                                Global.Log.TraceIn("Found nativeval = '{0}', sActualSettingValue = '{1}'", nativeval, sActualSettingValue);
                                bFgFound = true;
                                break;
                            }
                        }
                        
                        if(bFgFound)
                        {
                            sAliasSettingValue = val.Name;
                            Global.Log.TraceIn("sAliasSettingValue = '{0}', sActualSettingValue = '{1}'", sAliasSettingValue, sActualSettingValue);
                            break;
                        }
                    }
                }
                else
                {
                    Global.Log.Error("GetActualSettingValueList(), Its none of the possible setting type");
                }

                #endregion
            }
            else
            {
                Global.Log.Error("The sAliasName = '{0}', not found in the alias data", sAliasName);
            }

            #endregion

            if (sAliasSettingValue == string.Empty)
            {
                sAliasSettingValue = sActualSettingValue;
                Global.Log.Verbose("GetAliasSettingValue(), alias setting value is not found, hence set actual value = '{0}' as alias value = '{1}'", sActualSettingValue, sAliasSettingValue);
            }

            Global.Log.TraceOut("Alias setting value = '{0}'", sAliasSettingValue);
            return sAliasSettingValue;
        }

        /// <summary>
        /// To determine whether the given setting present on BIOS
        /// </summary>
        /// <param name="sSettingName">Setting Name which is to searched</param>
        /// <returns>true if found, false if not found</returns>
        public static bool IsSettingPresent(string sSettingName)
        {
            Global.Log.TraceIn("Setting name = '{0}'", sSettingName);
  
            if (m_systemSettings != null && m_systemSettings.Where(ss => String.Compare(ss.Name, sSettingName, true) == 0).FirstOrDefault() != null)
                return true;
            else
                return false;
        }

        
    }
}
