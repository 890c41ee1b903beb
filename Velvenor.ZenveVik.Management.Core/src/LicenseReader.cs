/*
 * Builds the LicenseInfo the management server runs under. With a key, the licensing client
 * decodes it, and its edition, dates and device count are copied over. Without a key, a 30-day
 * trial is derived from an install timestamp kept RC2-encrypted and Base64-encoded in the Setting
 * table under InstallData. That timestamp is created on the first keyless start and read back on
 * later ones. A device type created on a day before the install date aborts the trial. On both
 * paths IsValid holds when today's UTC date lies within the start and end days inclusive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Velvenor.ZenveVik.Licensing.Client;
using Velvenor.ZenveVik.Licensing.Common;
using Velvenor.ZenveVik.Management.Common.Licensing;
using Velvenor.ZenveVik.Management.DataAccess;
using EditionType = Velvenor.ZenveVik.Management.Common.Licensing.EditionType;

namespace Velvenor.ZenveVik.Management.Core
{
    internal static class LicenseReader
    {
        /// <summary>
        /// Returns a non-null LicenseInfo or throws; a null or empty key selects the trial path.
        /// </summary>
        public static LicenseInfo ReadLicenseKey(string licenseKey, string dbConnection)
        {
            LicenseInfo licenseInfo = null;

            Log.Debug("ReadLicenseKey");

            DateTime today = DateTime.UtcNow;
            // Midnight at the start of today's UTC date, so the inclusive tests below compare
            // calendar days: start day S and end day E give IsValid on every day from S through E.
            DateTime endOfToday = new DateTime(today.Year, today.Month, today.Day);

            if (!String.IsNullOrEmpty(licenseKey))
            {
                try
                {
                    SoftwareVersion softwareVersion = new SoftwareVersion(Assembly.GetExecutingAssembly().GetName().Version);
                    // Any exception from decoding the key or from reading and parsing its fields
                    // is logged and rethrown unchanged.
                    KeyData keyData = Velvenor.ZenveVik.Licensing.Client.LicenseReader.Instance.ReadKey(ComponentType.ManagementServer, licenseKey);

                    // NumDevices arrives as a string and is parsed with Int32.Parse below, so a
                    // non-numeric value ends in the catch.
                    String numDevices = keyData.PropertyCollection[PropertyName.NumDevices].StringValue;
                    Velvenor.ZenveVik.Management.Common.Licensing.EditionType editionType = ConvertEditionType(keyData.EditionType);
                    // Editions ordered after Standard in the enum get unlimited device types;
                    // every other edition gets one.
                    int numDeviceTypes = (editionType > EditionType.Standard) ? Int32.MaxValue : 1;

                    // The time parts of the key's dates are dropped so that only days are
                    // compared.
                    DateTime licenseStart = new DateTime(keyData.LicenseStart.Year, keyData.LicenseStart.Month, keyData.LicenseStart.Day);
                    DateTime licenseEnd = new DateTime(keyData.LicenseEnd.Year, keyData.LicenseEnd.Month, keyData.LicenseEnd.Day);

                    licenseInfo = new LicenseInfo
                    {
                        Customer = keyData.Customer,
                        EditionType = editionType,
                        LicenseStart = licenseStart,
                        LicenseEnd = licenseEnd,
                        NumDevices = Int32.Parse(numDevices),
                        NumDeviceTypes = numDeviceTypes,
                        IsValid = endOfToday >= licenseStart && endOfToday <= licenseEnd
                    };
                }
                catch (Exception exc)
                {
                    Log.Error("ReadLicenseKey failed", exc);
                    throw;
                }
            }
            else
            {
                try
                {
                    bool installDateCreated;
                    // The first keyless start stores today's full UTC timestamp, and later starts
                    // get that stored date back, so the trial start stays fixed at the first run.
                    DateTime installDate = WriteInstallDate(dbConnection, today, out installDateCreated);

                    // The device types must be younger than the install date: checked at the start
                    // that has just written it (a removed InstallData) and at every later one.
                    DateTime? firstDeviceTypeDate = ReadFirstDeviceTypeDate(dbConnection);
                    // The two sides differ in precision: installDate is midnight of the install
                    // day while CreationTime is a full timestamp. A device type created later on
                    // the install day therefore passes, but one created on any earlier day fails.
                    if (firstDeviceTypeDate != null && installDate >= firstDeviceTypeDate)
                    {
                        // structure has been corrupted!
                        throw new Exception("Corrupt data structure found");
                    }

                    DateTime licenseStart = new DateTime(installDate.Year, installDate.Month, installDate.Day);
                    // The trial ends 30 days after its start and both ends are inclusive:
                    // installed on day D, it is valid through D+30 and invalid from D+31.
                    DateTime licenseEnd = licenseStart.AddDays(30);

                    licenseInfo = new LicenseInfo
                    {
                        Customer = EditionType.Free.ToString(),
                        EditionType = EditionType.Free,
                        LicenseStart = licenseStart,
                        LicenseEnd = licenseEnd,
                        NumDevices = Int32.MaxValue,
                        NumDeviceTypes = 1,
                        IsValid = endOfToday >= licenseStart && endOfToday <= licenseEnd
                    };
                }
                catch (Exception exc)
                {
                    // Every failure on this path, whether from the corruption check, decryption or
                    // date parsing, is replaced by a new exception with this fixed message; the
                    // original appears only in the log.
                    string message = "Invalid data structure found, free version can not be started";
                    Log.Error(message, exc);

                    throw new Exception(message);
                }
            }

            Log.DebugFormat("ReadLicenseKey done, Customer='{0}', Edition='{1}' LicenseStart='{2}' LicenseEnd='{3}', NumDevices='{4}', NumDeviceTypes='{5}' IsValid='{6}'",
                licenseInfo.Customer,
                licenseInfo.EditionType,
                licenseInfo.LicenseStart.ToString("yyyy-MM-dd HH:mm:ss"),
                licenseInfo.LicenseEnd.ToString("yyyy-MM-dd HH:mm:ss"),
                licenseInfo.NumDevices,
                licenseInfo.NumDeviceTypes,
                licenseInfo.IsValid);

            return licenseInfo;
        }

        /// <summary>
        /// Maps each licensing-library edition to a management edition by the listed cases; any
        /// unlisted value becomes Free.
        /// </summary>
        private static Velvenor.ZenveVik.Management.Common.Licensing.EditionType ConvertEditionType(Velvenor.ZenveVik.Licensing.Common.EditionType editionType)
        {
            switch (editionType)
            {
                case Velvenor.ZenveVik.Licensing.Common.EditionType.Free:
                    return Velvenor.ZenveVik.Management.Common.Licensing.EditionType.Standard;
                case Velvenor.ZenveVik.Licensing.Common.EditionType.Basic:
                    return Velvenor.ZenveVik.Management.Common.Licensing.EditionType.Enterprise;
                case Velvenor.ZenveVik.Licensing.Common.EditionType.Professional:
                    return Velvenor.ZenveVik.Management.Common.Licensing.EditionType.MSPEnterprise;
                case Velvenor.ZenveVik.Licensing.Common.EditionType.Advanced:
                    return Velvenor.ZenveVik.Management.Common.Licensing.EditionType.MSPStandard;
                case Velvenor.ZenveVik.Licensing.Common.EditionType.AdvancedPlus:
                    return Velvenor.ZenveVik.Management.Common.Licensing.EditionType.MSPDeveloper;
                default:
                    return Velvenor.ZenveVik.Management.Common.Licensing.EditionType.Free;
            }
        }

        private static string Encrypt(string openText)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // RC2 with the key and IV taken as the ASCII bytes of the two static strings;
                // Decrypt must build its transform from the same pair.
                ICryptoTransform encryptor = new RC2CryptoServiceProvider().CreateEncryptor(Encoding.ASCII.GetBytes(key), Encoding.ASCII.GetBytes(iv));
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    byte[] encryptedBytes = Encoding.ASCII.GetBytes(openText);
                    cryptoStream.Write(encryptedBytes, 0, encryptedBytes.Length);
                    cryptoStream.FlushFinalBlock();
                    // FlushFinalBlock writes the padded last block before the buffer is read, and
                    // Base64 lets the cipher bytes be stored as text in the setting's Value.
                    return Convert.ToBase64String(memoryStream.ToArray());
                }
            }
        }

        private static string Decrypt(string encryptedText)
        {
            using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(encryptedText)))
            {
                ICryptoTransform decryptor = new RC2CryptoServiceProvider().CreateDecryptor(Encoding.ASCII.GetBytes(key), Encoding.ASCII.GetBytes(iv));
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                {
                    // Collects the plaintext one byte at a time until ReadByte returns -1 at the
                    // end of the stream.
                    List<byte> bytes = new List<byte>();
                    int nextByte;
                    do
                    {
                        nextByte = cryptoStream.ReadByte();
                        if (nextByte != -1)
                        {
                            bytes.Add(Convert.ToByte(nextByte));
                        }
                    }
                    while (nextByte != -1);

                    return Encoding.ASCII.GetString(bytes.ToArray());
                }
            }
        }

        /// <summary>
        /// Returns the date part of the stored install timestamp, first storing the given timestamp
        /// when no InstallData setting exists; created reports which of the two happened.
        /// </summary>
        private static DateTime WriteInstallDate(string dbConnection, DateTime installDate, out bool created)
        {
            string settingName = "InstallData";
            string format = "yyyy-MM-dd HH:mm:ss.fff";

            DateTime licenseStart;

            using (ZenveVikEntities context = new ZenveVikEntities(dbConnection))
            {
                // SingleOrDefault throws if more than one InstallData row exists.
                Setting setting = context.Setting.SingleOrDefault(x => x.Name.Equals(settingName));
                if (setting == null)
                {
                    // The same millisecond format string is used to write and to parse this value,
                    // so the two must stay in step.
                    string s = Encrypt(installDate.ToString(format));

                    setting = new Setting { Name = settingName, Value = s };
                    context.Setting.Add(setting);
                    context.SaveChanges();

                    created = true;

                    licenseStart = new DateTime(installDate.Year, installDate.Month, installDate.Day);
                }
                else
                {
                    created = false;

                    // ParseExact throws if the decrypted text does not fit the format, and that
                    // failure reaches the trial path's catch.
                    DateTime s = DateTime.ParseExact(Decrypt(setting.Value), format, null);

                    licenseStart = new DateTime(s.Year, s.Month, s.Day);
                }
            }

            return licenseStart;
        }

        private static DateTime? ReadFirstDeviceTypeDate(string dbConnection)
        {
            using (ZenveVikEntities context = new ZenveVikEntities(dbConnection))
            {
                DateTime? firstDeviceTypeDate = null;

                // The count is checked first so that Min never runs on an empty table; a null
                // result then means no device types exist.
                if (context.DeviceType.Count() > 0)
                {
                    firstDeviceTypeDate = context.DeviceType.Min(x => x.CreationTime);
                }

                return firstDeviceTypeDate;
            }
        }

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Encrypt and Decrypt both use this pair, so a value written under one pair reads back
        /// only under the same pair.
        /// </summary>
        private static string key = "KEY_HERE";
        private static string iv = "IV__HERE";
    }
}
