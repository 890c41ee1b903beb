/*
 * Loads the tool's XML configuration. The file is validated against a schema embedded in the
 * assembly, deserialized into DatabaseToolConfiguration, and then completed in place. Completion
 * resolves the root path against the configuration file's folder and the script paths against that
 * root. It reads each SQL script into GO-separated batches and sorts the versions by their highest
 * revision number. GetConfiguration is the only public entry, and every failure reaches the caller
 * as an exception, never as a null result.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using log4net;

namespace Velvenor.Util.DatabaseTool.Library
{
  public class DatabaseToolConfigurationManager : IDatabaseToolConfigurationManager
  {
    #region Fields (2) 

    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Set by ValidationCallBack and reset by ValidateConfigFile before each pass; being static, it
    /// is shared by every instance of this class.
    /// </summary>
    private static bool validationFailed = false;

    #endregion Fields 

    #region Methods (6) 

    // Public Methods (1) 

    public DatabaseToolConfiguration GetConfiguration(string configurationFile)
    {
      if (string.IsNullOrEmpty(configurationFile)) throw new ArgumentNullException("configurationFile");

      return ReadConfiguration(configurationFile);
    }

    // Private Methods (5) 

    private static void ValidationCallBack(object sender, ValidationEventArgs args)
    {
      if (args.Severity == XmlSeverityType.Warning)
      {
        Log.Warn("Warning: Matching schema not found.  No validation occurred." + args.Message);
      }
      else
      {
        Log.Error("Validation error: " + args.Message);
      }
      // Warnings count as failures too, so a document that raises only warnings, such as when no
      // matching schema is found, is still rejected.
      validationFailed = true;
    }

    private DatabaseToolConfiguration ReadConfiguration(string configurationFile)
    {
      Log.Debug("Reading Configuration");

      var returnValue = ReadConfigFile(configurationFile);

      if (returnValue == null)
      {
        Log.Warn("Unknown Error on reading Configuration occurred.");
        throw new ConfigurationErrorsException("Unknown Error on reading Configuration occurred.");
      }

      // An empty versions list is rejected here, before any script is read.
      if (!returnValue.Versions.Any())
      {
        Log.Warn("No Versions found in Configuration File.");
        throw new ConfigurationErrorsException("No Versions found in Configuration File.");
      }

      // Adjust the relative path so that tool can run properly in the folder from which it is called
      returnValue.RootPath = Path.Combine(Path.GetDirectoryName(configurationFile), returnValue.RootPath);

      // build the absolute path
      returnValue.CreateScriptPath = Path.Combine(returnValue.RootPath, returnValue.CreateScriptPath);
      // Reading the create script here means a missing file fails the whole load with
      // FileNotFoundException, not later during creation.
      returnValue.CreateScriptContent = ReadSqlScript(returnValue.CreateScriptPath);

      // Sort the versions for later use
      returnValue.Versions = returnValue.Versions.OrderBy(v => v.GetLatestRevision().Number).ToArray();

      // buildup the complete paths for each script
      returnValue.Versions.AsParallel().ForAll(x => x.Revisions.AsParallel().ForAll(y =>
      {
        // Runs in parallel across versions and revisions, and each iteration writes only its own
        // Revision. A missing script throws inside ForAll, so the caller receives that failure
        // wrapped in an AggregateException.
        y.UpdateScriptPath = Path.Combine(returnValue.RootPath, y.UpdateScriptPath);
        y.UpdateScriptContent = ReadSqlScript(y.UpdateScriptPath);
      }));

      return returnValue;
    }

    private XmlSchemaSet LoadSchemas()
    {
      var returnvalue = new XmlSchemaSet();

      // The xsd must be embedded in this assembly under exactly this resource name; a null stream
      // makes XmlReader.Create throw.
      using (Stream schemaStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Velvenor.Util.DatabaseTool.Library.ProgramDataSchema.xsd"))
      using (XmlReader schema = XmlReader.Create(schemaStream))
      {
        returnvalue.Add(null, schema);
      }

      return returnvalue;
    }

    private string[] ReadSqlScript(string sqlScriptPath)
    {
      if (!File.Exists(sqlScriptPath))
        throw new FileNotFoundException("The sql script file was not found.", sqlScriptPath);

      // Example: the text "A\nGO\nB" splits into "A\n" and "\nB". A script ending in a GO line
      // yields an empty trailing piece, which the filter drops.
      var info = new FileInfo(sqlScriptPath);
      // Each element is one batch run as its own command; batches end at lines holding only GO
      // (either case), so words containing "go" stay whole.
      return Regex.Split(info.OpenText().ReadToEnd(), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Where(b => b.Length > 0).ToArray();
    }

    private DatabaseToolConfiguration ReadConfigFile(string configurationFile)
    {
      ValidateConfigFile(configurationFile);

      var xmlSerializer = new XmlSerializer(typeof(DatabaseToolConfiguration));

      if (!File.Exists(configurationFile)) throw new FileNotFoundException("The configuration file was not found.", configurationFile);

      using (var fs = new FileStream(configurationFile, FileMode.Open, FileAccess.Read))
      using (var streamReader = new StreamReader(fs))
      {
        // The returned object only reflects the file; ReadConfiguration then rewrites its paths
        // and loads the script contents.
        return (DatabaseToolConfiguration)xmlSerializer.Deserialize(streamReader);
      }
    }

    private void ValidateConfigFile(string configurationFile)
    {
      XmlReaderSettings settings = new XmlReaderSettings();
      settings.Schemas = LoadSchemas();
      settings.ValidationType = ValidationType.Schema;

      // Check if the schema has inline schema used to validate the document
      settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessInlineSchema;
      settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessSchemaLocation;
      // Requesting warnings routes them to ValidationCallBack, where they also set the failure
      // flag.
      settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;

      settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);
      var validator = XmlReader.Create(configurationFile, settings);
      validationFailed = false;
      // Reading to the end runs validation over the whole document; the handler fires during Read,
      // so the flag is complete only after this loop.
      while (validator.Read()) { }

      if (validationFailed)
      {
        throw new ConfigurationErrorsException("The configuration file is not valid.");
      }
    }

    #endregion Methods 
  }
}
