using System;
using System.Linq;
using IXVEVO.ManageabilityData.Interfaces;
using IXVEVO.ManageabilityData.RawXml;

namespace IXVEVO.ManageabilityData
{
	/// <summary>
	/// Update sets for one model and OS, built from a reference file; every array is non-null when
	/// the file loaded successfully.
	/// </summary>
	public class ReferenceImage : IReferenceImage
	{
		public IPlatform Platform { get; }
		public IProductNameInfo ProductName { get; }
		public IOsInfo OsInfo { get; }
		public IUpdateInfo[] LatestUpdates { get; private set; }
		public IUpdateInfo[] SupersededUpdates { get; private set; }
		public IUpdateInfo[] Bios { get; private set; }
		public IUpdateInfo[] Drivers { get; private set; }
		public IUpdateInfo[] Applications { get; private set; }
		public IUpdateInfo[] UwpApplications { get; private set; }
		public IUpdateInfo[] Firmware { get; private set; }
		public IUpdateInfo[] Accessories { get; private set; }

		private IUpdateInfo[] BiosFromRef { get; set; }
		private IUpdateInfo[] ApplicationsFromRef { get; set; }
		private IUpdateInfo[] UwpApplicationsFromRef { get; set; }
		private IUpdateInfo[] DriversFromRef { get; set; }

		internal ReferenceImage(IReferenceFile referenceFile)
		{
			// On a failed load nothing is initialized, so all update arrays remain null.
			if (referenceFile.ContentInfo.HResult == 0)
			{
				var referenceFileXmlRoot = (ReferenceFileXml.ReferenceFileXmlRoot) referenceFile.Transform();
				// Init must precede Get, which searches LatestUpdates, and CategorizeUpdates,
				// which reads the FromRef arrays.
				Init();

				if (referenceFileXmlRoot.LatestUpdates?.Items != null)
				{
					LatestUpdates = referenceFileXmlRoot.LatestUpdates.Items.ToArray();
					// FromRef sets are only resolved when there are latest updates to look ids up
					// in.
					if (LatestUpdates.Length > 0)
					{
						BiosFromRef = Get(new []{referenceFileXmlRoot.SystemInfo?.System});
						ApplicationsFromRef = Get(referenceFileXmlRoot.SystemInfo?.Applications?.Items?.ToArray());
						UwpApplicationsFromRef = Get(referenceFileXmlRoot.SystemInfo?.UwpApplications?.Items?.ToArray());
						DriversFromRef = Get(referenceFileXmlRoot.Devices?.Items?.ToArray());
					}
				}
				if (referenceFileXmlRoot.SupersededUpdates?.Items != null)
				{
					SupersededUpdates = referenceFileXmlRoot.SupersededUpdates.Items.ToArray();
				}
				CategorizeUpdates();
			}
		}

		private void Init()
		{
			LatestUpdates = new IUpdateInfo[0];
			SupersededUpdates = new IUpdateInfo[0];
			Bios = new IUpdateInfo[0];
			Drivers = new IUpdateInfo[0];
			Applications = new IUpdateInfo[0];
			UwpApplications = new IUpdateInfo[0];
			Firmware = new IUpdateInfo[0];
			Accessories = new IUpdateInfo[0];
			BiosFromRef = new IUpdateInfo[0];
			ApplicationsFromRef = new IUpdateInfo[0];
			UwpApplicationsFromRef = new IUpdateInfo[0];
			DriversFromRef = new IUpdateInfo[0];
		}

		private void CategorizeUpdates()
		{
			var comparer = new UpdateInfoComparer();
			// An update counts as BIOS or driver if its own type says so or the reference file
			// lists it under the system or a device.
			Bios = Array.FindAll(LatestUpdates, x => UpdateInfoMethods.IsBios(x) || BiosFromRef.Contains(x, comparer));
			Drivers = Array.FindAll(LatestUpdates, x => UpdateInfoMethods.IsDriver(x) || DriversFromRef.Contains(x, comparer));
			// Applications come solely from the reference listings, not from update type.
			Applications = ApplicationsFromRef;
			UwpApplications = UwpApplicationsFromRef;
			Firmware = Array.FindAll(LatestUpdates, x => UpdateInfoMethods.IsFirmware(x));
			Accessories = Array.FindAll(LatestUpdates, x => UpdateInfoMethods.IsDock(x));
		}

		internal ReferenceImage(IReferenceFile referenceFile, IPlatform platform, IOsInfo osInfo) : this(referenceFile)
		{
			Platform = platform;
			OsInfo = osInfo;
		}

		internal ReferenceImage(IReferenceFile referenceFile, IProductNameInfo productName, IOsInfo osInfo) : this(referenceFile)
		{
			ProductName = productName;
			OsInfo = osInfo;
		}

		/// <summary>
		/// Combines another image's sets into this one, field by field, including the FromRef sets
		/// so later merges stay consistent.
		/// </summary>
		internal void Merge(ReferenceImage refImage)
		{
			LatestUpdates = UpdateInfoArrayMethods.Merge(LatestUpdates, refImage.LatestUpdates);
			SupersededUpdates = UpdateInfoArrayMethods.Merge(SupersededUpdates, refImage.SupersededUpdates);
			Bios = UpdateInfoArrayMethods.Merge(Bios, refImage.Bios);
			Drivers = UpdateInfoArrayMethods.Merge(Drivers, refImage.Drivers);
			Applications = UpdateInfoArrayMethods.Merge(Applications, refImage.Applications);
			UwpApplications = UpdateInfoArrayMethods.Merge(UwpApplications, refImage.UwpApplications);
			Firmware = UpdateInfoArrayMethods.Merge(Firmware, refImage.Firmware);
			Accessories = UpdateInfoArrayMethods.Merge(Accessories, refImage.Accessories);
			BiosFromRef = UpdateInfoArrayMethods.Merge(BiosFromRef, refImage.BiosFromRef);
			ApplicationsFromRef = UpdateInfoArrayMethods.Merge(ApplicationsFromRef, refImage.ApplicationsFromRef);
			UwpApplicationsFromRef = UpdateInfoArrayMethods.Merge(UwpApplicationsFromRef, refImage.UwpApplicationsFromRef);
			DriversFromRef = UpdateInfoArrayMethods.Merge(DriversFromRef, refImage.DriversFromRef);
		}

		/// <summary>
		/// Resolves referenced ids against LatestUpdates; the HashSet drops repeats, and unknown
		/// ids or null parts add nothing.
		/// </summary>
		private IUpdateInfo[] Get(ReferenceFileXml.ComponentSolutions[] components)
		{
			var returnedItems = new System.Collections.Generic.HashSet<IUpdateInfo>();
			if (components != null)
			{
				foreach (var component in components)
				{
					if (component?.Solutions?.Items != null)
					{
						foreach (var updateRef in component.Solutions.Items)
						{
							var found = Array.FindAll(LatestUpdates, x => x.Id == updateRef.Id);
							returnedItems.UnionWith(found);
						}
					}
				}
			}
			return returnedItems.ToArray();
		}
	}
}
