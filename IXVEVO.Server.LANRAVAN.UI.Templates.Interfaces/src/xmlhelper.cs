using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IXVEVO.Server.LANRAVAN.Logger;

namespace IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces
{
	/// <summary>
	/// Provides methods that assist with XML related tasks.
	/// </summary>
	public static class XMLHelper
    {
        /// <summary>
        /// Loads an XML file into an object.
        /// </summary>
        /// <param name="filepath">The name of the file to load.</param>
        /// <returns>An object that represents the loaded XML.</returns>
		public static ManifestObject LoadObjectFromFile(string filepath)
        {
            DynamicXml xml = DynamicXml.FromFile(new FileInfo(filepath));
            return new ManifestObject(xml);
        }
        /// <summary>
        /// Loads an XML manifest string into an object.
        /// </summary>
        /// <param name="xml">The XML string to load.</param>
        /// <returns>An object that represents the loaded XML.</returns>
        public static ManifestObject LoadObjectFromXML(string xml)
        {
            DynamicXml dynamicXml = DynamicXml.FromString(xml);
            return new ManifestObject(dynamicXml);
        }
        /// <summary>
        /// Writes the xml to a file.
        /// </summary>
        /// <param name="obj">The object to convert to XML and write to the file.</param>
        /// <param name="fileName">The name of the file to write.</param>
		public static void WriteXMLToFile(ManifestObject obj, string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            File.WriteAllText(fileName, obj.ToString());
        }
    }

    /// <summary>
    /// Provides an XML parsing and navigating class that is able to 
    /// act on the XML.
    /// </summary>
	public sealed class DynamicXml
    {
		/// <summary>
		/// The underlying DLinq XElement.
		/// </summary>
		private readonly XElement m_Element;

		public XElement ManifestXml
		{
			get { return m_Element; }
		}

        /// <summary>
        /// Reads the contents of an XML file and returns a DynamicXml object
        /// that represents the corresponding XML DOM.
        /// </summary>
        /// <param name="file">The XML file to read.</param>
        /// <returns>An object that represents the XML DOM.</returns>
		public static DynamicXml FromFile(FileInfo file)
        {
            string contents = File.ReadAllText(file.FullName);
            return new DynamicXml(contents);
        }
		
        /// <summary>
		/// Loads XML from an XML formatted string and returns a 
        /// DynamicXml object that represents the corresponding XML DOM.
        /// </summary>
        /// <param name="contents">The XML formatted string to parse.</param>
        /// <returns>An object that represents the XML DOM.</returns>
        public static DynamicXml FromString(string contents)
        {
            return new DynamicXml(contents);
        }
		
        /// <summary>
        /// Loads XML from the contents of a supplied XML file.
        /// </summary>
        /// <param name="contents">The contents of an XML file to parse.</param>
		private DynamicXml(string contents)
        {
            m_Element = XElement.Parse(contents);
        }

        /// <summary>
        /// Initializes an instance of the DynamicXml class from 
        /// an XML element.
        /// </summary>
        /// <param name="element">A reference to an XML element.</param>
		private DynamicXml(XElement element)
        {
			m_Element = element;
        }

		public DynamicXml GetElementFromAttribute(string attributeName, string attributeValue)
		{
			return GetElementFromAttribute(m_Element.Elements(), attributeName, attributeValue);
		}

		private static DynamicXml GetElementFromAttribute(IEnumerable<XElement> elements, string attributeName, string attributeValue)
		{
			//go through all sub-elements and recursively call this function
		    foreach (XElement element in elements)
		    {
				XAttribute atr = element.Attribute(attributeName);

				//if element contains attribute check if value is equal
		        if (atr != null && atr.Value.Equals(attributeValue, StringComparison.InvariantCultureIgnoreCase))
			    {
					//if equal return this xml object
			         return new DynamicXml(element);
		        }

				//if attribute not found or value is not equal then check if sub-elements has the matching attribute
		        var ret = GetElementFromAttribute(element.Elements(), attributeName, attributeValue);

				//if found return the object
		         if (ret != null)
		        {
		             return ret;
		        }
		    }

			//if did not find return null
		    return null;
		}

        /// <summary>
        /// Gets a specific XML element in a hypthothetical xml object matching given group and descriptions.
        /// </summary>
        /// <example>
        /// Given:
        /// optiongroup groupName="Power" order="1" parentItemName="DccPowerplan" selected="2"
        ///     option optionName="Balanced" name="Balanced" selectable="true"
        ///     option optionName="MaxPerf" name="Max Performance" selectable="true"
        /// optiongroup groupName="Management" order="2" parentItemName="DccManagement" selected="1"
        ///     option optionName="PreLoad" name="Pre Load" selectable="true"
        ///     option optionName="Proactive" name="Proactive Action" selectable="true"
        /// 
        /// Then GetOptionElement("groupName", "Power", "optionName", "Balanced") returns <option optionName="Balanced" name="Balanced" selectable="true" />
        /// </example>
        /// <param name="groupName">Optiongroup's value as string.</param>
        /// <param name="groupValue">Option's group name value as string.</param>
        /// <param name="descName">Option's options value as string.</param>
        /// <param name="descValue">Option's description value as string.</param>
        /// <returns>The matching element, or null if none is found.</returns>
        public DynamicXml GetOptionElement(string groupName, string groupValue, string descName, string descValue)
        {
            return GetOptionElement(m_Element.Elements(), groupName, groupValue, descName, descValue);
        }

        private static DynamicXml GetOptionElement(IEnumerable<XElement> elements, string groupName, string groupValue, string descName, string descValue)
        {
            //go through all sub-elements and recursively call this function
            foreach (XElement element in elements)
            {
                XAttribute grp = element.Attribute(groupName);

                //if element contains attribute check if value is equal
                if (grp != null && grp.Value.Equals(groupValue, StringComparison.InvariantCultureIgnoreCase))
                {
                    XAttribute descr = element.Attribute(descName);
                    if(descr != null && descr.Value.Equals(descValue, StringComparison.InvariantCultureIgnoreCase))
                    {
                        //if equal return this xml object
                        return new DynamicXml(element);
                    }
                }

                //if attribute not found or value is not equal then check if sub-elements has the matching attribute
                var ret = GetOptionElement(element.Elements(), groupName, groupValue, descName, descValue);

                //if found return the object
                if (ret != null)
                {
                    return ret;
                }
            }

            //if did not find return null
            return null;
        }

        /// <summary>
        /// Returns the object as a string in XML format.
        /// </summary>
        /// <returns>The XML string.</returns>
        public override string ToString()
        {
			return m_Element?.ToString() ?? string.Empty;
        }

		/// <summary>
		/// Queries the current xml element for another element by element name.
		/// </summary>
		/// <example>If one has a type called Book, where Element("Author") represents the child 
		/// element of Book, you can use this function to reference an author:
		/// public string GetAuthor()
		/// {
		///	    return Element("Author");
		/// }
		///</example>
		/// <param name="elementName">The name of the element to query.</param>
		/// <returns>An object that represents the queried element.</returns>
        public DynamicXml GetElement(string elementName)
        {
			 XElement element = m_Element?.Element(elementName);
			 return new DynamicXml(element);
        }

		/// <summary>
		/// Queries the current element for a collection of elements.
		/// </summary>
		/// <example>If one has a type called Book, where Elements("ISBN") represents a collection 
		/// elements of Book, you can use this function to reference an ISBN:
		/// public string QueryIsbn()
		/// {
		///     return Elements("ISBN");
		/// }
		///</example>
		/// <param name="elementName">The name of the element to query.</param>
		/// <returns>A collection of objects that represent the queried elements.</returns>
		public IList<DynamicXml> GetElements(string elementName)
		{
			var elements = m_Element?.Elements(elementName);
		    return elements?.Select(xElement => new DynamicXml(xElement)).ToList();
		}

        /// <summary>
        /// Gets or sets the value of a specified attribute of the current node.
        /// </summary>
        /// <param name="attr">The attribute to get or set.</param>
        /// <returns>The value of the attribute, or an empty string if it is not present.</returns>
        public string this[string attr]
        {
			get { return m_Element?.Attribute(attr)?.Value ?? string.Empty; }
	        set { m_Element?.SetAttributeValue(attr, value); }
        }
    }

    /// <summary>
    /// Provides methods for reading custom XML files useful to 
    /// Manifest (HEPManifest.xml).
    /// </summary>
	public sealed class ManifestObject
	{
		private readonly DynamicXml m_Xml;
		private const string CustomManifestName = "custom";
		private const string LogPath = "C:\\PROG\\LANRAVAN\\IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces\\XMLHelper.cs";

		public ManifestObject(DynamicXml xml)
		{
			m_Xml = xml;
		    Items = UpdateItems(m_Xml);
		}

        /// <summary>
        /// Gets the collection of watched items.
        /// </summary>
		public IList<IItem> Items { get; set; }

		/// <summary>
		/// Updates a watched item in the watched items list.
		/// </summary>
		/// <param name="id">Item to update</param>
		/// <param name="watchStatus">Watchstatus to update</param>
		public void UpdatedItemWatchStatus(Guid id, int watchStatus)
		{
			DynamicXml element = m_Xml.GetElementFromAttribute("guid", id.ToString());
			if (element != null)
			{
				element["watchStatus"] = watchStatus.ToString();
			}
		}

		/// <summary>
		/// Updates a custom watched item, or adds it if it does not exist yet.
		/// </summary>
		/// <param name="id">Guid of the updated item</param>
		/// <param name="description">The displayed description of update element </param>
		/// <param name="publisher">Optional Publisher</param>
		/// <param name="path">binary path</param>
		/// <param name="watchStatus">current watch status</param>
		public void UpdateAddCustomWatchItem(Guid id, string description, string publisher, string path, int watchStatus)
		{
			DynamicXml element = m_Xml.GetElementFromAttribute("guid", id.ToString());
			if (element != null)
			{
				//element is already exist on xml just updated the path,description & watchstatus only.
				element["watchStatus"] = watchStatus.ToString();
				element["description"] = description;
				element.ManifestXml.Descendants("path").FirstOrDefault().Value = path;
				element.ManifestXml.Descendants("path").FirstOrDefault().SetAttributeValue("publisher", publisher);
				element.ManifestXml.Descendants("exe").Attributes().FirstOrDefault(a => a.Name.ToString() == "name").Value = path.Substring(path.LastIndexOf("\\") + 1);
			}
			else
				AddCustomItem(id.ToString(), description, publisher, path, watchStatus);
		}

        /// <summary>
        /// Remove removed watch items from the UI
        /// </summary>
        /// <param name="activeWatchedItemIds"></param>
        public void RemoveDeleteWatchedItems(List<string> activeWatchedItemIds)
        {
            //Gets all the id of the watch itmes that are present on the xml. 
            List<string> deletedItems = m_Xml.ManifestXml.Descendants("watchedItems")
                                              .Descendants("group")
                                              .FirstOrDefault(g => string.Equals((string)g.Attribute("name"), CustomManifestName, StringComparison.OrdinalIgnoreCase))
                                              ?.Descendants("watchedItem")
                                              .Select(x => x.Attributes().FirstOrDefault(a => a.Name == "guid")?.Value)
                                              .ToList();

            if (deletedItems == null)
                return;

            foreach (var id in activeWatchedItemIds)
            {
                deletedItems.Remove(id);//which ever are present both on the XML and UI Itmes will removed from the deleted list.So everthings left on deletedItm list needs to remove from UI
            }
            foreach (var deleted in deletedItems)
            {
                var watchedItems = m_Xml.ManifestXml.Descendants("watchedItems")
                                         .Descendants("group")
                                         .FirstOrDefault(g => string.Equals((string)g.Attribute("name"), CustomManifestName, StringComparison.OrdinalIgnoreCase));
                if (watchedItems == null)
                    continue;
                else
                    watchedItems.Descendants("watchedItem").FirstOrDefault(w => (string)w.Attribute("guid") == deleted)?.Remove();

            }
        }

		/// <summary>
		/// Delete All the Custom Watch Items from the manifest.xml
		/// </summary>
		public void DeleteAllCustomWatchedItems()
		{
			IEnumerable<XElement> customWatchedItems = m_Xml.ManifestXml.Descendants("watchedItems")
								   .Descendants("group")
								   .FirstOrDefault(g => string.Equals((string)g.Attribute("name"), CustomManifestName, StringComparison.OrdinalIgnoreCase))
								   ?.Descendants("watchedItem");

			if (customWatchedItems != null && customWatchedItems.Any())
			{
				customWatchedItems.Remove();
			}
		}

		/// <summary>
		/// Add Custom Watch Item to the defined category.
		/// </summary>
		/// <param name="guid">Custom item Guid to be added</param>
		/// <param name="description">The displayed description of update element </param>
		/// <param name="publisher">Optional Publisher</param>
		/// <param name="path">binary path</param>
		/// <param name="watchStatus">current watch status</param>
		private void AddCustomItem(string guid, string description, string publisher, string path, int watchStatus)
		{
			XElement element = m_Xml.ManifestXml;
			IEnumerable<XElement> watchItems = element.Descendants("watchedItems");
			XElement dest = null;

			foreach (XElement child in watchItems.Elements())
			{
				if (child.Attributes().FirstOrDefault(a => a.Name.ToString() == "groupId" && a.Value.ToString() == "9999") != null)
				{
					dest = child;
				}
			}
			if (dest == null)
			{
                LogService.GetInstance().Error("Custom group not found in HEPManifest xml", "AddCustomItem", LogPath, 236);
				return;
			}

			dest.Add(
				new XElement("watchedItem",
					new XAttribute("guid", guid),
					new XAttribute("watchStatus", watchStatus),
					new XAttribute("description", description),
					new XElement("exe",
						new XAttribute("name", path.Substring(path.LastIndexOf("\\", StringComparison.Ordinal) + 1)),
						new XElement("path", publisher != null ? new XAttribute("publisher", publisher) : null) { Value = path }
					)
				)
			);

			Items = UpdateItems(m_Xml);
		}

		/// <summary>
		/// Change an options' "selected" attribute in xml to given parameters.
		/// </summary>
		/// <param name="groupName">Optiongroup's value as string.</param>
		/// <param name="optionName">Option's group name value as string.</param>
		/// <param name="isSelected">Wether attribute's value should be changes to true or false.</param>
		public void UpdateOptionSelectedStatus(string groupName, string optionName, bool? isSelected)
		{
			DynamicXml element = m_Xml.GetOptionElement("groupName", groupName, "optionName", optionName);
			if (element != null)
			{
				element["selected"] = isSelected == true ? "1" : "0";
			}
			else
			{
                LogService.GetInstance().Error($"Item not found. Cannot update Group:{groupName}, Name:{optionName}, Selection:{isSelected.ToString()}", "UpdateOptionSelectedStatus", LogPath, 257);
			}
		}

        /// <summary>
        /// Converts this instance to an XML string.
        /// </summary>
        /// <returns>
        /// An XML string as output.
        /// </returns>
        public override string ToString()
        {
            return m_Xml.ToString();
        }

        /// <summary>
        /// Updates the watched item list for UI items.
        /// </summary>
        /// <param name="parent">Parent Xml that contains watchedlist.</param>
        /// <returns>Items.</returns>
        private static IList<IItem> UpdateItems(DynamicXml parent)
        {
            List<IItem> returnVal = new List<IItem>();

            //check all children in watchedItems group, recursively
            var watchedItems = parent.GetElement("watchedItems").GetElements("group");
            foreach (var item in watchedItems)
            {
                returnVal.Add(CreateGroup(item));
            }

            //check root elements that aren't in any group, i.e, HEP or HEC
            var rootWatchedItems = parent.GetElements("watchedItem");
            foreach (var item in rootWatchedItems)
            {
                returnVal.Add(CreateWatchedItem(item));
            }

            return returnVal;
        }

		/// <summary>
		/// Gets threshold values for UI.
		/// </summary>
		public List<string> GetThresholdValues()
		{
            var strRule = new List<string>();
			var rules = m_Xml.GetElement("info").GetElement("repetitionRule").GetElements("rule");
			foreach (var rep in rules)
			{                
				var strName = rep["name"];
                if (!strRule.Contains(strName))
                    strRule.Add(strName);
			}
		    return strRule;
		}

		/// <summary>
		/// Creates a Group from xml.
		/// </summary>
		/// <param name="parent">Xml object that represents a group</param>
		/// <returns>A Group object, probably containing more Groups/WatchedItems.</returns>
		private static Group CreateGroup(DynamicXml parent)
		{
			List<IItem> childs = new List<IItem>();

			//group contains another group?
			var groupItems = parent.GetElements("group");
			foreach (var item in groupItems)
			{
				childs.Add(CreateGroup(item));
			}

			//group contains watched items
			var watchedItems = parent.GetElements("watchedItem");
			foreach (var item in watchedItems)
			{
				childs.Add(CreateWatchedItem(item, string.Equals(parent["name"], "Custom", StringComparison.OrdinalIgnoreCase)));
			}

			return new Group(parent["name"], parent["groupId"], childs);
		}

		/// <summary>
		/// Creates an item that is to be watched in manifest gui.
		/// </summary>
		/// <param name="item">Xml object that represents a watched item</param>
		/// <returns>A WatchedItem that may contain OptionItems.</returns>
		private static WatchedItem CreateWatchedItem(DynamicXml item, bool customWatchedItem = false)
		{
			Guid id;
			if (!Guid.TryParse(item["guid"], out id))
			{
				id = Guid.Empty;
			}

			string desc = item["description"];

			int watchStatus;
			if (!int.TryParse(item["watchStatus"], out watchStatus))
			{
				watchStatus = 0;
			}

			int installCheck;
			if (!int.TryParse(item["installCheck"], out installCheck))
			{
				installCheck = 0;
			}

			List<IItem> childs = new List<IItem>();
			foreach (var optionGroup in item.GetElements("optionGroup"))
			{
				foreach (var option in optionGroup.GetElements("option"))
				{
					childs.Add(CreateOptionItem(option));
				}
			}
            // get publisher and path items of custom watch items
            string publisher = null;
            string path = null;
			if (customWatchedItem)
			{
				var pathElements = item.ManifestXml.Descendants("path");
			    publisher = pathElements.Attributes().FirstOrDefault(a => a.Name.ToString() == "publisher")?.Value;
				path = pathElements.FirstOrDefault().Value;
			}

			var ret = new WatchedItem(id, desc, watchStatus, installCheck, childs, publisher, path);
			return ret;
		}

		/// <summary>
		/// Creates an option that is present in some watched items.
		/// </summary>
		/// <param name="item">The option in xml</param>
		/// <returns>An option.</returns>
		private static OptionItem CreateOptionItem(DynamicXml item)
		{
			string desc = item["description"];
			string group = item["groupName"];
			string option = item["optionName"];
			int selected;
			if (!int.TryParse(item["selected"], out selected))
			{
				selected = 0;
			}

			return new OptionItem(option, desc, selected, group);
		}

		public bool EnableAutomaticUpdate
		{
			get
			{
				try
				{
					DynamicXml xmlElement = m_Xml.GetElement("info").GetElement("update");
					string enableAutomaticUpdate = xmlElement["updateFrequencyInHours"];
					if (enableAutomaticUpdate == "24") return true;
					else return false;
				}
				catch
				{
					return false;
				}
			}
			set
			{
				try
				{
					DynamicXml xmlElement = m_Xml.GetElement("info").GetElement("update");
					if (value)
					{
						xmlElement["updateFrequencyInHours"] = "24";
					}
					else
					{
						xmlElement["updateFrequencyInHours"] = "-1";
					}
				}
				catch
				{
				}
			}
		}

		public bool EnableNetworkIsolation
		{
			get
			{
				try
				{
					DynamicXml xmlElement = m_Xml.GetElement("info").GetElement("operationMode");
					string operationMode = xmlElement["selected"];
					if (operationMode == "medium") return true;
					else return false;
				}
				catch
				{
					return false;
				}
			}
			set
			{
				try
				{
					DynamicXml xmlElement = m_Xml.GetElement("info").GetElement("operationMode");
					if (value)
					{
						xmlElement["selected"] = "medium";
					}
					else
					{
						xmlElement["selected"] = "low";
					}
				}
				catch
				{
				}
			}
		}
	}

    /// <summary>
    /// A group as used by the Manifest program.
    /// </summary>
	public sealed class Group : IItem
	{
		public Group(string name, string groupId, IList<IItem> items)
		{
			Name = name;
			GroupId = groupId;
			Items = items;
		}

        /// <summary>
        /// The item's name to display in GUI.
        /// </summary>
		public string Name { get; }

        /// <summary>
        /// Gets the group ID of the item.
        /// </summary>
	    public string GroupId { get; }

        /// <summary>
        /// Items that are childs to this item.
        /// </summary>
		public IList<IItem> Items { get; }
	}

    /// <summary>
    /// A watched item as used by the Manifest program.
    /// </summary>
	public sealed class WatchedItem : IItem
	{
		public WatchedItem(Guid id, string name, int watchStatus, int installCheck, IList<IItem> items, string publisher = null, string path = null)
		{
			Id = id;
			Name = name;
			WatchStatus = watchStatus;
			InstallCheck = installCheck;
			Items = items;
            Publisher = publisher;
			Path = path;
		}

        /// <summary>
        /// The unique ID of the watched item.
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// The item's name to display in GUI.
        /// </summary>
		public string Name { get; }

        /// <summary>
        /// The watch status of the watched item.
        /// </summary>
		public int WatchStatus { get; }

        /// <summary>
        /// The install status of the watched item.
        /// </summary>
		public int InstallCheck { get; }

		/// <summary>
		/// The publisher of the watched item (if present and used).
		/// </summary>
		public string Publisher { get; }

		/// <summary>
		/// The binary path of the watched item (if present and used).
		/// </summary>
		public string Path { get; }

        /// <summary>
        /// Items that are childs to this item.
        /// </summary>
		public IList<IItem> Items { get; }
	}

    /// <summary>
    /// An option that can be present in WatchedItems.
    /// </summary>
	public sealed class OptionItem : IItem
	{

		public OptionItem(string optionName, string description, int selected, string groupName)
		{
			OptionName = optionName;
			Name = description;
			Selected = selected;
			GroupName = groupName;

		}

        /// <summary>
        /// The item's name to display in GUI.
        /// </summary>
		public string Name { get; }

        /// <summary>
        /// Gets the "optionName" -attribute of the item.
        /// </summary>
        public string OptionName { get; }

        /// <summary>
        /// Gets wether this is selected or not.
        /// </summary>
		public int Selected { get; }

        /// <summary>
        /// Gets the "groupName" -attributge of the item.
        /// </summary>
        public string GroupName { get; }
	}

    /// <summary>
    /// Describes an item that can be found in for example HEPManifest.xml.
    /// </summary>
	public interface IItem
	{
		/// <summary>
		/// The name of the item.
		/// </summary>
		string Name { get; }
	}
}
