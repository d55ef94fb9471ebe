using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using IXVEVO.Server.LANRAVAN.Logger;
using System.Management;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Security;
using System.Runtime.CompilerServices;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    public partial class LANRAVANCore
    {
        public LANRAVANResult CreatePolicy(FeatureType featureType, BaselineConfigurationItem configurationBaseline,
            Dictionary<string, object> pluginPropertiesDictionary)
        {
            try
            {
                return CreatePolicyInternalCall(featureType, configurationBaseline, pluginPropertiesDictionary);
            }
            catch(Exception ex)
            {
                log.Error("Exception occurred",ex);
                return LANRAVANResult.FAILED_TO_CREATE_POLICY;
            }
        }


        public LANRAVANResult CreatePolicy(FeatureType featureType, ConfigurationBaselineProperties configurationBaselineProperties,
            Dictionary<string, object> pluginPropertiesDictionary)
        {
            try
            {
                return CreatePolicyInternalCall(featureType, configurationBaselineProperties, pluginPropertiesDictionary);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred",ex);
                return LANRAVANResult.FAILED_TO_CREATE_POLICY;
            }
        }

        private static string CurrentMethodName([CallerMemberName] string memberName = "")
        {
            return memberName;
        }

        private static string CurrentSourceFile([CallerFilePath] string sourceFilePath = "")
        {
            return sourceFilePath;
        }

        private static int CurrentSourceLine([CallerLineNumber] int sourceLineNumber = 0)
        {
            return sourceLineNumber;
        }
    }
}
