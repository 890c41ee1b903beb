/*
 * Builds the software entries for the collection types that the type reader returns for the given
 * access items and member type. It reads every SCCM collection and member of one collection type
 * once. Collection names are matched against each type's install and uninstall patterns, and
 * CreateSoftwareKeyItems turns each name into a software key. Install and uninstall collections
 * with equal keys are paired, and CreateAllocationState scores each install collection against the
 * given resources. Unpaired collections are still reported, with the missing collection ID left
 * null.
 */
using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Sccm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ResourceType = Velvenor.ZenveVik.Management.Common.ResourceType;

namespace Velvenor.ZenveVik.Management.Core
{
	public class SoftwareCollectionInfoReader : ISoftwareCollectionInfoReader
	{
		/// <summary>
		/// Holds one matched SCCM collection with the key parts taken from its name and their
		/// concatenation, which is the join key. It has no equality override, so the Except calls
		/// below compare instances by reference.
		/// </summary>
		private class SoftwareCollection
		{
			public string SoftwareKey { get; private set; }

			public IEnumerable<string> SoftwareKeyItems { get; private set; }

			public CollectionItem CollectionItem { get; private set; }

			public SoftwareCollection(string softwareKey, IEnumerable<string> softwareKeyItems, CollectionItem collectionItem)
			{
				SoftwareKey = softwareKey;
				SoftwareKeyItems = softwareKeyItems;
				CollectionItem = collectionItem;
			}
		}
		private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private readonly ISoftwareCollectionTypeReader softwareCollectionTypeReader;
		private readonly ISccmProxy sccmProxy;

		public SoftwareCollectionInfoReader(
			ISoftwareCollectionTypeReader softwareCollectionTypeReader,
			ISccmProxy sccmProxy)
		{
			this.softwareCollectionTypeReader = softwareCollectionTypeReader;
			this.sccmProxy = sccmProxy;
		}

		/// <summary>
		/// Counts how many given resources appear among the members and maps that to none, some or
		/// all. Each resource type present selects one comparison: device and user names match
		/// case-insensitively against members of the same SCCM type, and DeviceByID matches IDs
		/// exactly. Other types add nothing. Intersect counts distinct values, so resources PC1,
		/// PC1 against a collection holding PC1 count 1 of 2.
		/// </summary>
		public static ResourceAllocationState CreateAllocationState(IEnumerable<CollectionMemberItem> collectionMemberItems, IEnumerable<ResourceInfo> resourceInfos)
		{
			if (collectionMemberItems == null || !collectionMemberItems.Any())
			{
				//kein Eintrag vorhanden
				return ResourceAllocationState.NotAllocated;
			}
			if (resourceInfos == null || !resourceInfos.Any())
			{
				return ResourceAllocationState.NotAllocated;
			}

			int resultCount = 0;

			//gemeinsamen Eintrag in der Collection suchen
			foreach (var group in resourceInfos.GroupBy(x => x.ResourceType))
			{
				var resourceType = group.Key;
				//je nach Collection-Entry-Art
				switch (resourceType)
				{
					///////////////////////////////////////
					//join - by device name
					///////////////////////////////////////
					case ResourceType.Device:
						var items1 = resourceInfos.Select(x => x.ResourceName);
						var items2 = collectionMemberItems.Where(x => x.ResourceType == Sccm.ResourceType.Device).Select(x => x.ResourceName);

						resultCount += items1.Intersect(items2, StringComparer.InvariantCultureIgnoreCase).Count();
						break;

					///////////////////////////////////////
					//join - by device ID
					///////////////////////////////////////
					case ResourceType.DeviceByID:
						var items3 = resourceInfos.Select(x => x.ResourceID);
						var items4 = collectionMemberItems.Where(x => x.ResourceType == Sccm.ResourceType.Device).Select(x => x.ResourceID);

						resultCount += items3.Intersect(items4).Count();
						break;

					///////////////////////////////////////
					//join - by user name
					///////////////////////////////////////
					case ResourceType.User:
						var items5 = resourceInfos.Select(x => x.ResourceName);
						var items6 = collectionMemberItems.Where(x => x.ResourceType == Sccm.ResourceType.User).Select(x => x.ResourceName);

						resultCount += items5.Intersect(items6, StringComparer.InvariantCultureIgnoreCase).Count();
						break;
				}
			}

			if (resultCount > 0)
			{
				// The total includes duplicates, so only a count at least that large is
				// FullyAllocated; 3 device names of which 2 are members give PartiallyAllocated.
				if (resultCount >= resourceInfos.Count())
				{
					//alle in der collection vorhanden
					return ResourceAllocationState.FullyAllocated;
				}
				else
				{
					//nicht alle aber einige
					return ResourceAllocationState.PartiallyAllocated;
				}
			}

			return ResourceAllocationState.NotAllocated;
		}

		/// <summary>
		/// When no collection type is available this returns an empty list without querying SCCM.
		/// </summary>
		public ICollection<SoftwareCollectionInfo> ListSoftwareCollectionInfos(
			IEnumerable<ProfileSoftwareCollectionTypeAccessItem> accessItems,
			MemberType memberType,
			IEnumerable<ResourceInfo> resourceInfos)
		{
			Log.Debug("ListSoftwareCollectionInfos");

			var result = new List<SoftwareCollectionInfo>();

			var softwareCollectionTypes = softwareCollectionTypeReader.ListSoftwareCollectionTypes(accessItems, memberType);
			if (softwareCollectionTypes.Any())
			{
				// Throws ArgumentException for a member type other than Device or User.
				var collectionType = GetSccmCollectionType(memberType);

				var collections = sccmProxy.ListCollections(collectionType);
				var collectionMembers = sccmProxy.ListCollectionMembers(collectionType);

				foreach (var softwareCollectionType in softwareCollectionTypes)
				{
					//Install-Collections filtern
					var installCollections = new List<SoftwareCollection>();
					// Names match case-insensitively. A name's key is empty when no correlation
					// key names a group of the pattern.
					var installCollectionItems = collections
						.Where(x => new Regex(softwareCollectionType.RegexInstallCollection, RegexOptions.IgnoreCase).IsMatch(x.CollectionName));
					foreach (var installCollectionItem in installCollectionItems)
					{
						var softwareKeyItems = CreateSoftwareKeyItems(new Regex(softwareCollectionType.RegexInstallCollection, RegexOptions.IgnoreCase), softwareCollectionType.CorrelationKeys, installCollectionItem.CollectionName);

						var collection = new SoftwareCollection(string.Join(string.Empty, softwareKeyItems), softwareKeyItems, installCollectionItem);
						installCollections.Add(collection);
					}

					//Uninstall-Collections filtern
					var uninstallCollections = new List<SoftwareCollection>();
					var uninstallCollectionItems = collections
						.Where(x => new Regex(softwareCollectionType.RegexUninstallCollection, RegexOptions.IgnoreCase).IsMatch(x.CollectionName));
					foreach (var unstallCollectionItem in uninstallCollectionItems)
					{
						var softwareKeyItems = CreateSoftwareKeyItems(new Regex(softwareCollectionType.RegexUninstallCollection, RegexOptions.IgnoreCase), softwareCollectionType.CorrelationKeys, unstallCollectionItem.CollectionName);

						var collection = new SoftwareCollection(string.Join(string.Empty, softwareKeyItems), softwareKeyItems, unstallCollectionItem);
						uninstallCollections.Add(collection);
					}

					//Install-Collections mit Uninstall-Collections joinen
					var joins = from inst in installCollections.Where(a => !string.IsNullOrEmpty(a.SoftwareKey))
								join uninst in uninstallCollections.Where(a => !string.IsNullOrEmpty(a.SoftwareKey)).GroupBy(a => a.SoftwareKey).Select(g => g.First())
								on inst.SoftwareKey equals uninst.SoftwareKey
								select new
								{
									// Collections with an empty key stay out of the pairing.
									// Uninstall collections are cut to the first per key, while
									// several install collections sharing a key each get their own
									// pair with that one uninstall collection.
									installCollection = inst,
									uninstallCollection = uninst
								};

					//Software mit install und uninstall collections
					foreach (var item in joins)
					{
						// The state reflects membership of the install collection only. joins is a
						// deferred query, run again here and by both Except calls over the same
						// lists.
						var softwareAllocationState = CreateAllocationState(collectionMembers.Where(x => x.CollectionID.Equals(item.installCollection.CollectionItem.CollectionID)), resourceInfos);

						var softwareCollectionInfo = new SoftwareCollectionInfo(softwareCollectionType, item.installCollection.SoftwareKeyItems,
							item.installCollection.CollectionItem.CollectionID, item.uninstallCollection.CollectionItem.CollectionID, softwareAllocationState);

						result.Add(softwareCollectionInfo);
					}

					//Software mit nur install collections
					foreach (var installCollection in installCollections
						.Except(joins.Select(x => x.installCollection)))
					{
						// Install collections in no pair, including those with an empty key, get a
						// null uninstall ID.
						var softwareAllocationState = CreateAllocationState(collectionMembers.Where(x => x.CollectionID.Equals(installCollection.CollectionItem.CollectionID)), resourceInfos);

						var softwareCollectionInfo = new SoftwareCollectionInfo(softwareCollectionType, installCollection.SoftwareKeyItems,
							installCollection.CollectionItem.CollectionID, null, softwareAllocationState);

						result.Add(softwareCollectionInfo);
					}

					//Software mit nur uninstall collections
					foreach (var uninstallCollection in uninstallCollections
						.Except(joins.Select(x => x.uninstallCollection)))
					{
						// No membership check is made here; this also covers uninstall collections
						// dropped as later duplicates of a paired key.
						var softwareAllocationState = ResourceAllocationState.NotAllocated;

						var softwareCollectionInfo = new SoftwareCollectionInfo(softwareCollectionType, uninstallCollection.SoftwareKeyItems,
							null, uninstallCollection.CollectionItem.CollectionID, softwareAllocationState);

						result.Add(softwareCollectionInfo);
					}
				}
			}

			Log.DebugFormat("ListSoftwareCollectionInfos done, Count='{0}'", result.Count);

			return result;
		}

		/// <summary>
		/// Takes the text of each named group listed in correlationKeys from the name, in
		/// correlationKeys order, and drops keys with no such group. With a pattern capturing
		/// vendor and product, keys vendor, product and name SWI_Vendor_App give Vendor, App and
		/// the key VendorApp, which SWU_Vendor_App can also yield. The caller only passes names
		/// that matched this regex, so Match succeeds. A group that took no part yields an empty
		/// string.
		/// </summary>
		private static IEnumerable<string> CreateSoftwareKeyItems(Regex regex, IEnumerable<string> correlationKeys, string collectionName)
		{
			var result = new List<string>();

			//sicherstellen dass alle Namen in korrekter Reihenfolge und alle 'correlation key items' vorhanden sind
			var joinedItems = correlationKeys.Join(regex.GetGroupNames(), a => a, b => b, (a, b) => a);
			if (joinedItems.Any())
			{
				//alle Namen der Correlation Keys durchwanden und innerhalb der Group-Names suchen
				foreach (var item in joinedItems)
				{
					var name = regex.Match(collectionName).Result("${" + item + "}");

					result.Add(name);
				}
			}

			return result;
		}

		/// <summary>
		/// The mapped type is used for both the collection and the member query.
		/// </summary>
		private CollectionType GetSccmCollectionType(MemberType memberType)
		{
			switch (memberType)
			{
				case MemberType.Device:
					return CollectionType.Device;
				case MemberType.User:
					return CollectionType.User;
			}

			throw new ArgumentException("unknown collection type");
		}
	}
}
