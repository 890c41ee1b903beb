/*
 * Builds one fixed, in-memory catalogue of license definitions and serves it through a lazily
 * created shared instance. Each definition pairs a component type with a software version, the
 * edition types allowed for that version, and a list of typed properties that all start at 0. The
 * private constructor runs five group builders in a set order: launcher, app, user device, NetCim
 * and NetUnimex. Each builder calls one static Add method per version, and each of those methods
 * appends exactly one definition to the builder's list. The combined list is built once, on first
 * access to Instance, and Values exposes it in that same order.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Licensing.Common
{
    /// <summary>
    /// Implements ILicenseDefinitionCollection with a hard-coded table and no constructor
    /// parameters, so its contents can only change by editing the Add methods and the builder calls
    /// below. Outside code cannot create it directly and must go through Instance.
    /// </summary>
    public class SimpleLicenseDefinitionCollection : ILicenseDefinitionCollection
    {
        /// <summary>
        /// Filled only by the constructor and never changed afterwards by any code in this class.
        /// Values hands out this same list object, typed as IEnumerable, so every caller sees one
        /// shared sequence rather than a fresh copy.
        /// </summary>
        private List<LicenseDefinition> definitions;
        /// <summary>
        /// Holds the single instance created by the Instance getter. It stays null until that
        /// getter is first read, so nothing is built if the catalogue is never used.
        /// </summary>
        private static SimpleLicenseDefinitionCollection instance;

        /// <summary>
        /// Private, so the Instance getter is the only place that creates the object. It builds the
        /// full table in one pass by concatenating the five group lists: 10 launcher, 16 app, 19
        /// user device, 7 NetCim and 1 NetUnimex entries, 53 in all.
        /// </summary>
        private SimpleLicenseDefinitionCollection()
        {
            // The list must exist before the AddRange calls below, because each of them appends to
            // it.
            definitions = new List<LicenseDefinition>();

            // Launchers go first, so they take indexes 0 to 9 of Values.
            var launchers = CreateLauncherLicenseDefinitions();
            definitions.AddRange(launchers);

            // App entries follow the ten launchers and take indexes 10 to 25. App 1.0 sits at
            // index 10, and App 1.15 at 25.
            var apps = CreateAppLicenseDefinitions();
            definitions.AddRange(apps);

            // User device entries take indexes 26 to 44. Version 1.0 is at 26 and version 2.17 at
            // 44.
            var userDevices = CreateUserDeviceLicenseDefinitions();
            definitions.AddRange(userDevices);

            // NetCim entries take indexes 45 to 51, after the 26 + 19 = 45 entries added before
            // them.
            var netcim = CreateNetCimLicenseDefinitions();
            definitions.AddRange(netcim);

            // The single NetUnimex entry is appended last, at index 52. Reordering these five
            // blocks changes the order in which Values enumerates definitions.
            var netunimex = CreateNetUnimexLicenseDefinitions();
            definitions.AddRange(netunimex);
        }

        /// <summary>
        /// Returns the list built in the constructor without copying it or filtering it.
        /// Enumeration order follows the constructor: each component group in turn, and inside a
        /// group the order of the Add calls in its builder, which is ascending version order.
        /// </summary>
        public IEnumerable<LicenseDefinition> Values
        {
            get { return definitions; }
        }

        /// <summary>
        /// Lazy accessor for the shared collection. The first read constructs the object and stores
        /// it in the static field, and later reads return that stored object, so the whole table is
        /// built at most once while the field stays set.
        /// </summary>
        public static ILicenseDefinitionCollection Instance
        {
            get
            {
                // Only a null field triggers construction. After the first assignment this branch
                // is skipped and the stored instance is reused.
                if (SimpleLicenseDefinitionCollection.instance == null)
                {
                    // Runs the private constructor, which in turn calls all five group builders
                    // before the reference is stored.
                    SimpleLicenseDefinitionCollection.instance = new SimpleLicenseDefinitionCollection();
                }
                // Returns the cached object typed as the interface, so callers see only the
                // ILicenseDefinitionCollection members.
                return SimpleLicenseDefinitionCollection.instance;
            }
        }

        /// <summary>
        /// Collects launcher definitions for versions 1.4 through 1.13, ten in total, in ascending
        /// order. A new launcher version needs its own Add method and a call here; otherwise it
        /// never reaches Values.
        /// </summary>
        private IEnumerable<LicenseDefinition> CreateLauncherLicenseDefinitions()
        {
            // A fresh local list; the Add methods below write into it, and the constructor copies
            // its items into the shared field with AddRange.
            var result = new List<LicenseDefinition>();

            AddZenveVikLauncherV1_4(result);
            AddZenveVikLauncherV1_5(result);
            AddZenveVikLauncherV1_6(result);
            AddZenveVikLauncherV1_7(result);
            AddZenveVikLauncherV1_8(result);
            AddZenveVikLauncherV1_9(result);
            AddZenveVikLauncherV1_10(result);
            AddZenveVikLauncherV1_11(result);
            AddZenveVikLauncherV1_12(result);
            AddZenveVikLauncherV1_13(result);

            return result;
        }

        /// <summary>
        /// Collects app definitions for versions 1.0 through 1.15, sixteen calls in ascending
        /// minor-version order. Each call adds exactly one entry.
        /// </summary>
        private IEnumerable<LicenseDefinition> CreateAppLicenseDefinitions()
        {
            var result = new List<LicenseDefinition>();

            AddZenveVikAppV1_0(result);
            AddZenveVikAppV1_1(result);
            AddZenveVikAppV1_2(result);
            AddZenveVikAppV1_3(result);
            AddZenveVikAppV1_4(result);
            AddZenveVikAppV1_5(result);
            AddZenveVikAppV1_6(result);
            AddZenveVikAppV1_7(result);
            AddZenveVikAppV1_8(result);
            AddZenveVikAppV1_9(result);
            AddZenveVikAppV1_10(result);
            AddZenveVikAppV1_11(result);
            AddZenveVikAppV1_12(result);
            AddZenveVikAppV1_13(result);
            AddZenveVikAppV1_14(result);
            AddZenveVikAppV1_15(result);

            return result;
        }

        /// <summary>
        /// Collects user device definitions: one major-version-1 entry (1.0) followed by eighteen
        /// major-version-2 entries (2.0 to 2.17), nineteen in total.
        /// </summary>
        private IEnumerable<LicenseDefinition> CreateUserDeviceLicenseDefinitions()
        {
            var result = new List<LicenseDefinition>();

            AddZenveVikUserDeviceV1_0(result);
            AddZenveVikUserDeviceV2_0(result);
            AddZenveVikUserDeviceV2_1(result);
            AddZenveVikUserDeviceV2_2(result);
            AddZenveVikUserDeviceV2_3(result);
            AddZenveVikUserDeviceV2_4(result);
            AddZenveVikUserDeviceV2_5(result);
            AddZenveVikUserDeviceV2_6(result);
            AddZenveVikUserDeviceV2_7(result);
            AddZenveVikUserDeviceV2_8(result);
            AddZenveVikUserDeviceV2_9(result);
            AddZenveVikUserDeviceV2_10(result);
            AddZenveVikUserDeviceV2_11(result);
            AddZenveVikUserDeviceV2_12(result);
            AddZenveVikUserDeviceV2_13(result);
            AddZenveVikUserDeviceV2_14(result);
            AddZenveVikUserDeviceV2_15(result);
            AddZenveVikUserDeviceV2_16(result);
            AddZenveVikUserDeviceV2_17(result);

            return result;
        }

        /// <summary>
        /// Collects the seven NetCim entries labelled 6.0.x to 6.6.x. Each uses the three-argument
        /// SoftwareVersion constructor, unlike the other groups.
        /// </summary>
        private IEnumerable<LicenseDefinition> CreateNetCimLicenseDefinitions()
        {
            var result = new List<LicenseDefinition>();

            AddNetCimV6_0(result);
            AddNetCimV6_1(result);
            AddNetCimV6_2(result);
            AddNetCimV6_3(result);
            AddNetCimV6_4(result);
            AddNetCimV6_5(result);
            AddNetCimV6_6(result);

            return result;
        }

        /// <summary>
        /// Builds a one-item list holding only the NetUnimex 4.0 definition, keeping the same
        /// builder-plus-AddRange shape as the other groups.
        /// </summary>
        private IEnumerable<LicenseDefinition> CreateNetUnimexLicenseDefinitions()
        {
            var result = new List<LicenseDefinition>();

            AddNetUnimexV4_0(result);

            return result;
        }



        #region Agent

        /// <summary>
        /// Template for every Add method in this class: create a version, list the allowed
        /// editions, list the properties with a starting value, wrap them in a LicenseDefinition
        /// for one component type and append it to the list passed in. This earliest launcher entry
        /// allows only Demo and Enterprise.
        /// </summary>
        private static void AddZenveVikLauncherV1_4(List<LicenseDefinition> values)
        {
            // Two-argument form, major 1 and minor 4. Only the NetCim methods pass a third, string
            // argument.
            var version = new SoftwareVersion(1, 4);
            // Only two editions for launcher 1.4 to 1.6; Standard and Professional first appear at
            // 1.7.
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Enterprise,
               };
            // Every launcher version carries a single integer NumHosts property created with the
            // value 0.
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            // The component type, not the version alone, separates this entry from App 1.4, which
            // has the same major and minor numbers.
            var definition = new LicenseDefinition(ComponentType.ZenveVikLauncher, version, editions, properties);
            // Mutates the caller's list; the method has no return value, so the entry is only
            // visible through the list passed in.
            values.Add(definition);
        }

        /// <summary>
        /// Same editions and properties as launcher 1.4; only the minor version differs.
        /// </summary>
        private static void AddZenveVikLauncherV1_5(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 5);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikLauncher, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Last launcher version limited to Demo and Enterprise. The missing trailing comma in the
        /// initializer has no effect on the list.
        /// </summary>
        private static void AddZenveVikLauncherV1_6(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 6);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Enterprise
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikLauncher, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// First launcher version whose edition list grows to four: Standard and Professional sit
        /// between Demo and Enterprise.
        /// </summary>
        private static void AddZenveVikLauncherV1_7(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 7);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikLauncher, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Same four editions and the same NumHosts property as launcher 1.7.
        /// </summary>
        private static void AddZenveVikLauncherV1_8(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 8);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikLauncher, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Adds Free as a fifth launcher edition, placed last in the list. Versions 1.9 through
        /// 1.13 all use this five-edition set.
        /// </summary>
        private static void AddZenveVikLauncherV1_9(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 9);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
                  EditionType.Free
               };
            // The property list is still only NumHosts at 0; the new edition does not bring a new
            // property.
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikLauncher, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikLauncherV1_10(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 10);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
                  EditionType.Free
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikLauncher, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Identical to launcher 1.10 apart from the minor version 11.
        /// </summary>
        private static void AddZenveVikLauncherV1_11(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 11);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
                  EditionType.Free
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikLauncher, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikLauncherV1_12(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 12);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
                  EditionType.Free
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikLauncher, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Newest launcher entry and the last one the launcher builder adds, so it is the last of
        /// the ten launcher items in Values (index 9).
        /// </summary>
        private static void AddZenveVikLauncherV1_13(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 13);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
                  EditionType.Free
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikLauncher, version, editions, properties);
            values.Add(definition);
        }

        #endregion

        #region App

        /// <summary>
        /// First app definition. All sixteen app versions share the same four editions (Demo,
        /// Standard, Professional, Enterprise) and the same two properties; only the version
        /// differs between them.
        /// </summary>
        private static void AddZenveVikAppV1_0(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 0);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            // Apps carry two integer properties, NumSites and NumApps, both starting at 0, where
            // launchers carry NumHosts.
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            // Tagged ZenveVikApp, which separates these entries from launcher and user device
            // entries that reuse the same version numbers.
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Same editions and properties as App 1.0, minor version 1.
        /// </summary>
        private static void AddZenveVikAppV1_1(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 1);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikAppV1_2(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 2);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikAppV1_3(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 3);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikAppV1_4(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 4);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikAppV1_5(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 5);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Unchanged pattern at minor version 6; no app version adds Free or Lite.
        /// </summary>
        private static void AddZenveVikAppV1_6(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 6);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikAppV1_7(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 7);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikAppV1_8(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 8);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikAppV1_9(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 9);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Minor version 10; the version object receives the integer 10 directly, so no string or
        /// dotted form is involved.
        /// </summary>
        private static void AddZenveVikAppV1_10(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 10);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikAppV1_11(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 11);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikAppV1_12(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 12);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikAppV1_13(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 13);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Same content as the earlier app entries; the absence of a trailing comma after
        /// Enterprise does not change the list.
        /// </summary>
        private static void AddZenveVikAppV1_14(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 14);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Newest app version and the last of the sixteen app entries, at index 25 of Values.
        /// </summary>
        private static void AddZenveVikAppV1_15(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 15);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumSites, 0),
                  new Property<int>(PropertyName.NumApps, 0),
               };
            // Built like every other app entry; after this call the app builder returns its list
            // of sixteen.
            var definition = new LicenseDefinition(ComponentType.ZenveVikApp, version, editions, properties);
            values.Add(definition);
        }


        #endregion

        #region User Device

        /// <summary>
        /// The only user device entry on major version 1 and the only definition in the whole table
        /// with an empty property list.
        /// </summary>
        private static void AddZenveVikUserDeviceV1_0(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 0);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            // Empty initializer, so this definition carries no properties at all, not even
            // NumHosts.
            var properties = new List<IProperty>
               {
               };
            // Uses the user device component type, so it is distinct from App 1.0, which shares
            // the version numbers 1 and 0.
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// First major-version-2 user device entry, which introduces the NumHosts property
        /// (starting at 0) that every later user device version keeps.
        /// </summary>
        private static void AddZenveVikUserDeviceV2_0(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 0);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            // From here on the user device property list matches the launcher one: a single
            // NumHosts set to 0.
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Same four editions and NumHosts property as 2.0; only the minor number changes.
        /// </summary>
        private static void AddZenveVikUserDeviceV2_1(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 1);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikUserDeviceV2_2(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 2);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikUserDeviceV2_3(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 3);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Still the four-edition set; Free has not yet been added for user devices at this
        /// version.
        /// </summary>
        private static void AddZenveVikUserDeviceV2_4(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 4);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Last user device version without the Free edition.
        /// </summary>
        private static void AddZenveVikUserDeviceV2_5(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 5);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// First user device version with Free. Here Free is placed second, right after Demo,
        /// whereas the launcher lists put Free last; versions 2.6 to 2.17 keep this order.
        /// </summary>
        private static void AddZenveVikUserDeviceV2_6(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 6);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Free,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            // The property list stays the same as in 2.0 to 2.5 even though the edition set grew.
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikUserDeviceV2_7(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 7);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Free,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Same five editions and NumHosts property as 2.6, minor version 8.
        /// </summary>
        private static void AddZenveVikUserDeviceV2_8(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 8);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Free,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikUserDeviceV2_9(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 9);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Free,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Minor version 10, passed as the integer 10.
        /// </summary>
        private static void AddZenveVikUserDeviceV2_10(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 10);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Free,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikUserDeviceV2_11(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 11);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Free,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Unchanged pattern at minor version 12.
        /// </summary>
        private static void AddZenveVikUserDeviceV2_12(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 12);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Free,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikUserDeviceV2_13(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 13);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Free,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikUserDeviceV2_14(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 14);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Free,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Same five editions and NumHosts as the other late 2.x user device entries.
        /// </summary>
        private static void AddZenveVikUserDeviceV2_15(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 15);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Free,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        private static void AddZenveVikUserDeviceV2_16(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 16);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Free,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Newest user device entry and the last of the nineteen, at index 44 of Values.
        /// </summary>
        private static void AddZenveVikUserDeviceV2_17(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(2, 17);
            var editions = new List<EditionType>
               {
                  EditionType.Demo,
                  EditionType.Free,
                  EditionType.Standard,
                  EditionType.Professional,
                  EditionType.Enterprise,
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            // After this append the user device builder returns, and the constructor moves on to
            // NetCim.
            var definition = new LicenseDefinition(ComponentType.ZenveVikUserDevice, version, editions, properties);
            values.Add(definition);
        }

        #endregion

        #region NetCIM

        /// <summary>
        /// First NetCim entry, allowing only Standard and Enterprise and no Demo edition, unlike
        /// the launcher, app and user device entries.
        /// </summary>
        private static void AddNetCimV6_0(List<LicenseDefinition> values)
        {
            // Three-argument form: the numbers 1 and 0 together with the string label "6.0.x". The
            // same pattern of two numbers plus a dotted label is used across the NetCim entries.
            var version = new SoftwareVersion(1, 0, "6.0.x");
            var editions = new List<EditionType>
               {
                 EditionType.Standard,
                  EditionType.Enterprise
               };
            // NetCim entries carry the same single NumHosts property, starting at 0, as launchers
            // and 2.x user devices.
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            // All seven NetCim entries share ComponentType.NetCim6, so they are told apart only by
            // their version values.
            var definition = new LicenseDefinition(ComponentType.NetCim6, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Numbers 1 and 1 with the label "6.1.x"; editions and properties are the same as 6.0.
        /// </summary>
        private static void AddNetCimV6_1(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 1, "6.1.x");
            var editions = new List<EditionType>
               {
                 EditionType.Standard,
                  EditionType.Enterprise
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.NetCim6, version, editions, properties);
            values.Add(definition);
        }

        private static void AddNetCimV6_2(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 1, "6.2.x");
            var editions = new List<EditionType>
               {
                 EditionType.Standard,
                  EditionType.Enterprise
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.NetCim6, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Numbers 1 and 3 with label "6.3.x"; still limited to Standard and Enterprise.
        /// </summary>
        private static void AddNetCimV6_3(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 3, "6.3.x");
            var editions = new List<EditionType>
               {
                  EditionType.Standard,
                  EditionType.Enterprise
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.NetCim6, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Last NetCim version without the Lite edition.
        /// </summary>
        private static void AddNetCimV6_4(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 4, "6.4.x");
            var editions = new List<EditionType>
               {
                  EditionType.Standard,
                  EditionType.Enterprise
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.NetCim6, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Adds Lite as a third NetCim edition, after Standard and Enterprise. Lite appears only in
        /// the two newest NetCim entries and in no other group.
        /// </summary>
        private static void AddNetCimV6_5(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 5, "6.5.x");
            var editions = new List<EditionType>
               {
                  EditionType.Standard,
                  EditionType.Enterprise,
                  EditionType.Lite
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.NetCim6, version, editions, properties);
            values.Add(definition);
        }

        /// <summary>
        /// Newest NetCim entry, same three editions as 6.5, at index 51 of Values.
        /// </summary>
        private static void AddNetCimV6_6(List<LicenseDefinition> values)
        {
            var version = new SoftwareVersion(1, 6, "6.6.x");
            var editions = new List<EditionType>
               {
                  EditionType.Standard,
                  EditionType.Enterprise,
                  EditionType.Lite
               };
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumHosts, 0),
               };
            var definition = new LicenseDefinition(ComponentType.NetCim6, version, editions, properties);
            values.Add(definition);
        }

        #endregion

        #region NetUnimex

        /// <summary>
        /// The only NetUnimex definition and the last entry in the table (index 52). It allows just
        /// one edition and uses a property that no other component has.
        /// </summary>
        private static void AddNetUnimexV4_0(List<LicenseDefinition> values)
        {
            // Two-argument form with major 4, minor 0; no string label is passed, unlike the
            // NetCim entries.
            var version = new SoftwareVersion(4, 0);
            // A single allowed edition, Standard.
            var editions = new List<EditionType>
               {
                  EditionType.Standard,
               };
            // NumPersons, starting at 0, appears only here; every other component uses NumHosts,
            // NumSites or NumApps, or no property at all.
            var properties = new List<IProperty>
               {
                  new Property<int>(PropertyName.NumPersons, 0),
               };
            // Tagged NetUnimex; after this append the NetUnimex builder returns its one-item list
            // to the constructor.
            var definition = new LicenseDefinition(ComponentType.NetUnimex, version, editions, properties);
            values.Add(definition);
        }
        #endregion
    }
}
