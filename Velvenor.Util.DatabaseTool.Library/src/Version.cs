using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;
using log4net;
using System.Reflection;

namespace Velvenor.Util.DatabaseTool.Library
{
  /// <remarks/>
  [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [SerializableAttribute()]
  [DebuggerStepThroughAttribute()]
  [DesignerCategoryAttribute("code")]
  [XmlTypeAttribute(AnonymousType = true, Namespace = "http://tempuri.org/ProgramDataSchema.xsd")]
  public class Version
  {
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


    /// <remarks/>
    [XmlArrayItemAttribute("revision", IsNullable = false)]
    [XmlArray("revisions")]
    public Revision[] Revisions
    {
      get;
      set;
    }

    /// <remarks/>
    [XmlAttribute("number")]
    public string Number
    {
      get;
      set;
    }

    public InstallState InstallState
    {
      get
      {
        var states = Revisions.Select(r => r.InstallState).Distinct();

        if (states.Count() == 1)
          return states.First();

        if (states.Count() == 0)
          return InstallState.NotInstalled;

        return InstallState.PartiallyInstalled;
      }
    }

    public Revision GetLatestRevision()
    {
      if(Revisions.Count() <= 0)
      { 
        Log.WarnFormat("The selected Version '{0}' does not contain any Revisions.", Number);
        throw new Exception(string.Format("The selected Version '{0}' does not contain any Revisions.", Number));
      } 

      var max = Revisions.Select(x => x.Number).Max();
      return Revisions.Where(r => r.Number == max).FirstOrDefault();
    }
  }
}
