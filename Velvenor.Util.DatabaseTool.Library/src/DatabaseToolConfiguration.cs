using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using log4net;

namespace Velvenor.Util.DatabaseTool.Library
{

  /// <remarks/>
  [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [SerializableAttribute()]
  [DebuggerStepThroughAttribute()]
  [DesignerCategoryAttribute("code")]
  [XmlTypeAttribute(AnonymousType = true, Namespace = "http://tempuri.org/ProgramDataSchema.xsd")]
  [XmlRootAttribute("programData", Namespace = "http://tempuri.org/ProgramDataSchema.xsd", IsNullable = false)]
  public class DatabaseToolConfiguration
  {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <remarks/>
    [XmlArrayItemAttribute("version", IsNullable = false)]
    [XmlArray("versions")]
    public Version[] Versions
    {
      get;
      set;
    }

    /// <remarks/>
    [XmlAttribute("applicationName")]
    public string ApplicationName
    {
      get;
      set;
    }

    /// <remarks/>
    [XmlAttribute("createScript")]
    public string CreateScriptPath
    {
      get;
      set;
    }

    /// <remarks/>
    public string[] CreateScriptContent
    {
      get;
      set;
    }

    /// <remarks/>
    [XmlAttribute("rootPath")]
    public string RootPath
    {
      get;
      set;
    }

    public Version GetVersionByRevision(int revisionNumber)
    {
      Version output = null;

      foreach (var item in Versions)
      {
        var max = item.Revisions.Select(r => r.Number).Max();
        if (max <= revisionNumber)
        {
          output = item;
        }
      }

      return output;
    }

    public Version GetLatestVersion()
    {
      uint latestRevisionNumber = 0;
      try
      {
        latestRevisionNumber = Versions.Max(x => x.GetLatestRevision().Number);
      }
      catch (Exception)
      {
        log.Warn("Unable to evaluate the latest Revision Number");
        throw new Exception("Unable to evaluate the latest Revision Number");
      }

      var versionWithMaxRevisionID = Versions.Where(v => v.GetLatestRevision().Number.Equals(latestRevisionNumber)).FirstOrDefault();

      if (versionWithMaxRevisionID == null)
      {
        log.WarnFormat("Unable to evaluate the latest Version with Revision Number '{0}'", latestRevisionNumber);
      }

      return versionWithMaxRevisionID;
    }

    public Version GetSpecificVersion(string versionNumber)
    {
      if (string.IsNullOrEmpty(versionNumber)) throw new ArgumentException("VersionNumber cannot be null or empty.");
      
      var specifiedVersion = Versions.Where(v => v.Number.Equals(versionNumber, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

      if (specifiedVersion == null)
      {
        log.WarnFormat("Unable to evaluate the Version with Number '{0}'", versionNumber);
      }

      return specifiedVersion;
    }

  }

}
