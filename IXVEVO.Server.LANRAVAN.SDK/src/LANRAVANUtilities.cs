/*
 * Builds Configuration Manager task sequence steps and condition objects over a ManagementProvider
 * connection. InstallPackage gets a package ID by looking up a package by name and by the MD5
 * value that Utils.GetMD5Hash returns for PackageLocation, or by creating the package if none is
 * found. It then creates one program and one install-software step for each entry in Programs, and
 * returns a single step, a group step, or null. Each condition class stores plain values in its
 * constructor, and its Get... method copies them into a new embedded WMI object. The matching
 * Set... method returns that object, so it returns null until Get... has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.hp.dfm.biosalias;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;
using Microsoft.ConfigurationManagement.AdminConsole.AppManFoundation;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.Server.LANRAVAN.SDK
{
	/// <summary>
	/// Creates the package, its programs and the install steps when CreateInstallPackageStep is
	/// called, using the connection taken from the LANRAVANCore instance in the constructor.
	/// </summary>
	public class InstallPackage : TaskSequenceAction
	{
		private ILogger log = LogService.GetInstance();

		private LANRAVANCore lanravanCore;

		private ConnectionManagerBase connection;

		private LANRAVANAppManagement packageManagement;

		private RunCommandLineAction cmdAction;

		/// <summary>
		/// Shared scratch slot. It holds the package found or created in SetPackageIDForStep, then
		/// is overwritten by every createStep call, so afterwards it points at the last step built.
		/// </summary>
		private IResultObject packageObj;

		/// <summary>
		/// base(name, description) runs the two-argument TaskSequenceAction constructor, which
		/// chains to the parameterless TaskSequenceStep constructor. TaskSequenceStep's defaults
		/// for Enabled and ContinueOnError are therefore skipped, so this constructor sets them
		/// itself.
		/// </summary>
		public InstallPackage(
			string name, string description, string packageName, 
			string packageLocation, Dictionary<String,string> programs)
			: base(name, description)
		{
			lanravanCore = LANRAVANCore.GetInstance(null);
			connection = lanravanCore.lanravanSCCM.GetConnectionObject();
			this.packageManagement = new LANRAVANAppManagement(connection);
			ContinueOnError = false;
			ContinueOnInstallError = true;
			Enabled = true;
			SupportedEnvironmet = "FullOS";
            PackageLocation = packageLocation;
			BaseVariableName = null;
			Programs = programs;
            PackageName = packageName;
		}

		public bool ContinueOnInstallError
		{
			get;
			set;
		}

		public string BaseVariableName
		{
			get;
			set;
		}

		public string PackageLocation
		{
			get;
			set;
		}

		public string DistributionPoint
		{
			get;
			set;
		}

		public string SiteCode
		{
			get;
			set;
		}

		public string PackageID
		{
			get;
			set;
		}

		public string PackageName
		{
			get;
			set;
		}

		public string InstallCommandLine
		{
			get;
			set;
		}

		/// <summary>
		/// Each key becomes both a program name and a step name. Each value is passed through
		/// unchanged as the fourth argument of LANRAVANAppManagement.CreateProgram.
		/// </summary>
		public Dictionary<String, String> Programs
		{
			get;
			set;
		}

		/// <summary>
		/// Marked obsolete with error set to true, so any call to this method or the next three is
		/// a compile error.
		/// </summary>
		[Obsolete("This Method is depricated.", true)]
		public IResultObject Createpackage()
		{
			// Example: PackageLocation "C:\pkgs\app.msi" and Name "Step1" give PackageName
			// "app_Step1" and source path "C:\pkgs".
			string text = Path.GetFileNameWithoutExtension(PackageLocation);
			PackageName = text + "_" + Name;
			string text2 = Path.GetDirectoryName(PackageLocation);
			try
			{
				IResultObject resultObject = connection.CreateInstance("SMS_Package");
				resultObject["Name"].StringValue = PackageName;
				resultObject["Description"].StringValue = PackageName + " Description";
				resultObject["PkgSourceFlag"].IntegerValue = 3;
				resultObject["PkgSourcePath"].StringValue = text2;
				// Put writes the instance, and Get then reloads it so that the PackageID assigned
				// on save can be read.
				resultObject.Put();
				resultObject.Get();
				PackageID = resultObject["PackageID"].StringValue;
				return resultObject;
			}
			catch (Exception)
			{
				// Any failure yields null, which SetInstallPackage checks before it goes on.
				return null;
			}
		}

		[Obsolete("This method is depricated.", true)]
		public IResultObject CreateProgram()
		{
			IResultObject resultObject = connection.CreateInstance("SMS_Program");
			resultObject["PackageID"].StringValue = PackageID;
			resultObject["ProgramName"].StringValue = PackageName;
			resultObject["Comment"].StringValue = PackageName + " Program Comment";
			resultObject["CommandLine"].StringValue = InstallCommandLine;
			resultObject["Duration"].IntegerValue = 120;
			resultObject["ProgramFlags"].IntegerValue = 135307264;
			resultObject.Put();
			return resultObject;
		}

		[Obsolete("This method is depricated.", true)]
		public void SetInstallPackage()
		{
			// The && short-circuits, so CreateProgram runs only after a package was created and
			// PackageID was set.
			if (Createpackage() != null && CreateProgram() != null)
			{
				packageObj = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_InstallSoftwareAction");
				packageObj["Name"].StringValue = Name;
				packageObj["Description"].StringValue = Description;
				packageObj.SetSingleItem("Condition", Conditions);
				packageObj["ContinueOnError"].BooleanValue = ContinueOnError;
				packageObj["Enabled"].BooleanValue = Enabled;
				packageObj["PackageID"].StringValue = PackageID;
				packageObj["ProgramName"].StringValue = PackageName;
				// One SMS_DistributionPoint object is reused for every distribution point. Each
				// Put saves whatever NAL path and site code were last copied into it.
				IResultObject resultObject = connection.CreateInstance("SMS_DistributionPoint");
				resultObject["PackageID"].StringValue = PackageID;
				foreach (IResultObject distributionPoint in LANRAVANCore.GetInstance(null).GetAllDistributionPoints())
				{
					string stringValue = distributionPoint["Name"].StringValue;
					// Backslashes are doubled and single quotes get a backslash before the name
					// goes inside the quoted WQL literal. Example: a'b becomes a\'b, and a null
					// name becomes an empty string.
					string safeServerName = (stringValue ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
					string queryString = "SELECT * FROM SMS_SystemResourceList WHERE RoleName='SMS Distribution Point' AND ServerName='" + safeServerName + "'";
					// If several rows match, the last row's values win. If none match, the values
					// from the previous distribution point stay and are saved again.
					foreach (IResultObject item in connection.QueryProcessor.ExecuteQuery(queryString))
					{
						resultObject["ServerNALPath"].StringValue = item["NALPath"].StringValue;
						resultObject["SiteCode"].StringValue = item["SiteCode"].StringValue;
					}
					resultObject.Put();
				}
			}
		}

		[Obsolete("This method is depricated.", true)]
		public IResultObject GetInstallPackage()
		{
			return packageObj;
		}

		/// <summary>
		/// Sets PackageID, which createProgramsSteps and createStep read, so it must run before
		/// them.
		/// </summary>
		private void SetPackageIDForStep()
		{
			try
			{
				string mD5Hash = Utils.GetMD5Hash(PackageLocation);
				packageObj = packageManagement.CheckPackageExists(PackageName, mD5Hash);
				if (packageObj == null)
				{
					packageObj = packageManagement.CreatePackage(PackageName, Description, PackageLocation);
					if (packageObj == null)
					{
						// Sends a failed creation into the catch below, where it is logged and
						// rethrown to the caller.
						throw new Exception();
					}
					packageObj.Get();
					PackageID = packageObj["packageID"].StringValue;
					// Only the ID is kept. The object is disposed, and packageObj is replaced
					// later by createStep.
					packageObj.Dispose();
				}
				else
				{
					packageObj.Get();
					PackageID = packageObj["PackageID"].StringValue;
					packageObj.Dispose();
				}
			}
			catch (Exception ex)
			{
				log.Error(ex.Message, "SetPackageIDForStep");
				throw;
			}
		}

		/// <summary>
		/// Returns one step per Programs entry, in dictionary enumeration order. An empty Programs
		/// gives an empty list, and a null Programs throws, which the caller catches.
		/// </summary>
		private List<IResultObject> createProgramsSteps()
		{
			List<IResultObject> list = new List<IResultObject>();
			foreach (KeyValuePair<string, string> program in Programs)
			{
				// The program object is disposed right away because only its creation on the
				// server is needed here.
				IResultObject resultObject = packageManagement.CreateProgram(PackageID, program.Key, null, program.Value);
				resultObject.Dispose();
				IResultObject item = createStep(program.Key);
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// Each call creates a new embedded object, so earlier entries in the step list stay
		/// distinct even though packageObj is overwritten.
		/// </summary>
		private IResultObject createStep(string programName)
		{
			try
			{
				packageObj = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_InstallSoftwareAction");
				packageObj["Name"].StringValue = programName;
				packageObj["Description"].StringValue = Description;
				// Every step gets the same Conditions object, Description, ContinueOnError and
				// Enabled values from this action.
				packageObj.SetSingleItem("Condition", Conditions);
				packageObj["ContinueOnError"].BooleanValue = ContinueOnError;
				packageObj["Enabled"].BooleanValue = Enabled;
				packageObj["PackageID"].StringValue = PackageID;
				packageObj["ProgramName"].StringValue = programName;
				return packageObj;
			}
			catch (Exception ex)
			{
				log.Error(ex.Message, "createStep");
				// On failure the null is returned and createProgramsSteps adds it to the list as
				// is.
				return null;
			}
		}

		/// <summary>
		/// Order matters because the program and step builders need the PackageID set first. An
		/// exception anywhere, including one rethrown by SetPackageIDForStep, is written to the
		/// console and turns into a null result.
		/// </summary>
		public IResultObject CreateInstallPackageStep()
		{
			try
			{
				SetPackageIDForStep();
				List<IResultObject> list = createProgramsSteps();
				// Several programs are wrapped in one TaskSequenceGroup named after this action. A
				// single program returns its step directly, and none returns null after an info
				// log.
				if (list.Count > 1)
				{
					TaskSequenceGroup taskSequenceGroup = new TaskSequenceGroup(connection, Name, Description, list);
					return taskSequenceGroup.CreateGroupStep();
				}
				if (list.Count == 1)
				{
					return list[0];
				}
				log.Info("No Package Step Created.", "CreateInstallPackageStep");
				return null;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				return null;
			}
		}
	}

    /// <summary>
    /// Plain data holder with no behaviour of its own.
    /// </summary>
    public class TaskSequenceReferences
    {
        public string PackageID { get; set; }
        public string ReferenceName { get; set; }
        public string ReferencePackageID { get; set; }
        public int ReferencePackageType { get; set; }
        public string ReferenceProgramName { get; set; }
    }

    public class TaskSequenceAction : TaskSequenceStep
    {
        /// <summary>
        /// Static, so every TaskSequenceAction instance shares one connection, and each call to the
        /// three-argument constructor replaces it for all of them.
        /// </summary>
        private static ConnectionManagerBase connection;

        public TaskSequenceAction(ConnectionManagerBase con, string name, string description)
        {
            TaskSequenceAction.connection = con;
            this.Name = name;
            this.Description = description;
        }

        /// <summary>
        /// Sets only Name and Description. Enabled and ContinueOnError stay false unless the caller
        /// sets them.
        /// </summary>
        public TaskSequenceAction(string name, string description)
        {
            this.Name = name;
            this.Description = description;
        }

        public string SupportedEnvironmet { get; set; }

        public int Timeout { get; set; }

        public IResultObject Conditions { get; set; }

    }

    public class TaskSequenceStep
    {
        public TaskSequenceStep() { }

        /// <summary>
        /// Defaults new steps to enabled and stopping on error.
        /// </summary>
        public TaskSequenceStep(string name, string description)
        {
            this.Description = description;
            this.Name = name;
            this.Enabled = true;
            this.ContinueOnError = false;
        }

        public bool ContinueOnError { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        public string Name { get; set; }
    }

	/// <summary>
	/// Collects expression objects and wraps them as the Operands array of one
	/// SMS_TaskSequence_Condition.
	/// </summary>
	public class TaskSequenceCondition
	{
		private ConnectionManagerBase connection;

		public List<IResultObject> Expressions;

		private IResultObject conditionObject;

		public TaskSequenceCondition(ConnectionManagerBase con)
		{
			connection = con;
			this.Expressions = new List<IResultObject>();
		}

		public void AddExpression(IResultObject expression)
		{
			this.Expressions.Add(expression);
		}

		public void RemoveExpression(IResultObject expression)
		{
		}

		/// <summary>
		/// Builds a new condition object from the current Expressions each time it runs, so add
		/// expressions before calling it.
		/// </summary>
		public void GetConditions()
		{
			this.conditionObject = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Condition");
			List<IResultObject> resultObjectList = this.Expressions;
			this.conditionObject.SetArrayItems("Operands", resultObjectList);
		}

		/// <summary>
		/// Returns the object built by GetConditions, or null if GetConditions has not been called.
		/// </summary>
		public IResultObject SetConditions()
		{
			return this.conditionObject;
		}
	}

    public class TaskSequenceConditionOperand
    {
        public string OperandName { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// Adds a child operand list and an operator type to an operand, so these objects can form a
    /// tree.
    /// </summary>
    public class TaskSequenceOperator : TaskSequenceConditionOperand
    {
        public List<TaskSequenceConditionOperand> Operands { get; set; }
        public string OperatorType;

    }

    /// <summary>
    /// These are static fields without readonly, so any code can reassign them. Each value is the
    /// field name with its first letter lowercased.
    /// </summary>
    public class ConditionOperators
    {
        public static String Exists = "exists";
        public static String NotExists = "notExists";
        public static String Equals = "equals";
        public static String NotEquals = "notEquals";
        public static String Less = "less";
        public static String LessEqual = "lessEqual";
        public static String Greater = "greater";
        public static String GreaterEqual = "greaterEqual";
    }

	/// <summary>
	/// Builds an SMS_TaskSequence_ConditionOperator whose Operands are the added objects and whose
	/// OperatorType is the string given to the constructor.
	/// </summary>
	public class IfConditionExpression
	{
		private ConnectionManagerBase connection;

		private IResultObject conditionExpression;

		public List<IResultObject> Operands { get; set; }

		public string OperatorType { get; set; }

		public IfConditionExpression(ConnectionManagerBase con, string operatorType)
		{
			connection = con;
			Operands = new List<IResultObject>();
			OperatorType = operatorType;
		}

		public void AddOperands(IResultObject obj)
		{
			Operands.Add(obj);
		}

		/// <summary>
		/// Reads Operands and OperatorType when called, so later changes need another call to take
		/// effect.
		/// </summary>
		public void GetConditionExpression()
		{
			conditionExpression = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ConditionOperator");
			conditionExpression.SetArrayItems("Operands", Operands);
			conditionExpression["OperatorType"].StringValue = OperatorType;
		}

		public IResultObject SetConditionExpression()
		{
			return conditionExpression;
		}
	}


	/// <summary>
	/// The string values here match the registry value type names they are named after, and they
	/// can be assigned because they are not readonly.
	/// </summary>
	public class RegistryType
	{
		public static string REG_BINARY = "REG_BINARY";

		public static string REG_DWORD = "REG_DWORD";

		public static string REG_EXPAND_SZ = "REG_EXPAND_SZ";

		public static string REG_MULTI_SZ = "REG_MULTI_SZ";

		public static string REG_NONE = "REG_NONE";

		public static string REG_QWORD = "REG_QWORD";

        public static string REG_SZ = "REG_SZ";
    }

	/// <summary>
	/// Wraps a variable, value and operator into an SMS_TaskSequence_VariableConditionExpression.
	/// </summary>
	public class TaskSequenceVariable
	{
		private ConnectionManagerBase connection;

		private IResultObject tsVariable;

		public string Operator { get; set; }

		public string Value { get; set; }

		public string Variable { get; set; }

		public TaskSequenceVariable(ConnectionManagerBase con, string variable, string value, string op)
		{
			connection = con;
			Variable = variable;
			Value = value;
			Operator = op;
		}

		public void GetTaskSequenceVariable()
		{
			tsVariable = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_VariableConditionExpression");
			tsVariable["Variable"].StringValue = Variable;
			tsVariable["Value"].StringValue = Value;
			tsVariable["Operator"].StringValue = Operator;
		}

		/// <summary>
		/// Returns null until GetTaskSequenceVariable has built the object.
		/// </summary>
		public IResultObject SetTaskSequenceVariable()
		{
			return tsVariable;
		}
	}

	/// <summary>
	/// Copies a query and namespace into an SMS_TaskSequence_WMIConditionExpression.
	/// </summary>
	public class TaskSequenceWMIQueryExpression
	{
		private ConnectionManagerBase connection;

		private IResultObject queryObject;

		public string Query { get; set; }

		public string Namespace { get; set; }

		public TaskSequenceWMIQueryExpression(ConnectionManagerBase con, string query, string nameSpace)
		{
			connection = con;
			Query = query;
			Namespace = nameSpace;
		}

		public void GetTaskSequenceWMIQueryExpression()
		{
			queryObject = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_WMIConditionExpression");
			queryObject["Query"].StringValue = Query;
			queryObject["Namespace"].StringValue = Namespace;
		}

		public IResultObject SetTaskSequenceWMIQueryExpression()
		{
			return queryObject;
		}
	}

	/// <summary>
	/// Copies data, key path, operator, type and value into an
	/// SMS_TaskSequence_RegistryConditionExpression.
	/// </summary>
	public class TaskSequenceRegistryExpression
	{
		private ConnectionManagerBase connection;

		private IResultObject registryObject;

		public string Data { get; set; }

		public string KeyPath { get; set; }

		public string Operator { get; set; }

		public string Type { get; set; }

		public string Value { get; set; }

		/// <summary>
		/// Leaves all five properties null, so they need to be set before GetRegistryExpression
		/// copies them.
		/// </summary>
		public TaskSequenceRegistryExpression(ConnectionManagerBase con)
		{
			connection = con;
		}

		public TaskSequenceRegistryExpression(ConnectionManagerBase con, string data, string keyPath, string op, string type, string value)
		{
			connection = con;
			Data = data;
			KeyPath = keyPath;
			Operator = op;
			Type = type;
			Value = value;
		}

		public void GetRegistryExpression()
		{
			registryObject = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RegistryConditionExpression");
			registryObject["Data"].StringValue = Data;
			registryObject["KeyPath"].StringValue = KeyPath;
			registryObject["Operator"].StringValue = Operator;
			registryObject["Type"].StringValue = Type;
			registryObject["Value"].StringValue = Value;
		}

		public IResultObject SetRegistryExpression()
		{
			return registryObject;
		}
	}

	/// <summary>
	/// Copies a path, a version with its operator and a date with its operator into an
	/// SMS_TaskSequence_FileConditionExpression.
	/// </summary>
	public class TaskSequenceFileProperties
	{
		private ConnectionManagerBase connection;

		private IResultObject fileObject;

		public DateTime Datetime { get; set; }

		public string DateTimeOperator { get; set; }

		public string Path { get; set; }

		public string Version { get; set; }

		public string VersionOperator { get; set; }

		public TaskSequenceFileProperties(ConnectionManagerBase con, string path, string version, string versionOperator, DateTime dateTime, string dateTimeOperator)
		{
			connection = con;
			Datetime = dateTime;
			Path = path;
			Version = version;
			DateTimeOperator = dateTimeOperator;
			VersionOperator = versionOperator;
		}

		public void GetFileProperties()
		{
			fileObject = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_FileConditionExpression");
			// The date is written through DateTimeValue, and all other fields are written as
			// strings.
			fileObject["DateTime"].DateTimeValue = Datetime;
			fileObject["DateTimeOperator"].StringValue = DateTimeOperator;
			fileObject["Path"].StringValue = Path;
			fileObject["Version"].StringValue = Version;
			fileObject["VersionOperator"].StringValue = VersionOperator;
		}

		public IResultObject SetFileProperties()
		{
			return fileObject;
		}
	}

	/// <summary>
	/// Same pattern as the file expression, but for a folder path and date only.
	/// </summary>
	public class TaskSequenceFolderConditionExpression
	{
		private ConnectionManagerBase connection;

		private IResultObject folderObject;

		public string DateTimeOperator { get; set; }

		public string Path { get; set; }

		public DateTime Datetime { get; set; }

		public TaskSequenceFolderConditionExpression(ConnectionManagerBase con, DateTime dateTime, string dateTimeOperator, string path)
		{
			connection = con;
			DateTimeOperator = dateTimeOperator;
			Path = path;
			Datetime = dateTime;
		}

		public void GetFolderConditionExpression()
		{
			folderObject = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_FolderConditionExpression");
			folderObject["DateTime"].DateTimeValue = Datetime;
			folderObject["DateTimeOperator"].StringValue = DateTimeOperator;
			folderObject["Path"].StringValue = Path;
		}

		public IResultObject SetFolderConditionExpression()
		{
			return folderObject;
		}
	}


	/// <summary>
	/// Copies operator, product code, product name, upgrade code and version into an
	/// SMS_TaskSequence_SoftwareConditionExpression.
	/// </summary>
	public class TaskSequenceSoftwareConditionExpression
	{
		private ConnectionManagerBase connection;

		private IResultObject softwareObject;

		public string Operator { get; set; }

		public string ProductCode { get; set; }

		public string ProductName { get; set; }

		public string UpgradeCode { get; set; }

		public string Version { get; set; }

		/// <summary>
		/// Leaves every property null until the caller assigns it.
		/// </summary>
		public TaskSequenceSoftwareConditionExpression(ConnectionManagerBase con)
		{
			connection = con;
		}

		public TaskSequenceSoftwareConditionExpression(ConnectionManagerBase con, string op, string productCode, string productName, string upgradeCode, string version)
		{
			connection = con;
			Operator = op;
			ProductCode = productCode;
			ProductName = productName;
			UpgradeCode = upgradeCode;
			Version = version;
		}

		/// <summary>
		/// Builds a new object on each call, and SetSoftwareCondition returns the latest one.
		/// </summary>
		public void GetSoftwareCondition()
		{
			softwareObject = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_SoftwareConditionExpression");
			softwareObject["Operator"].StringValue = Operator;
			softwareObject["ProductCode"].StringValue = ProductCode;
			softwareObject["ProductName"].StringValue = ProductName;
			softwareObject["UpgradeCode"].StringValue = UpgradeCode;
			softwareObject["Version"].StringValue = Version;
		}

		public IResultObject SetSoftwareCondition()
		{
			return softwareObject;
		}
	}
}
