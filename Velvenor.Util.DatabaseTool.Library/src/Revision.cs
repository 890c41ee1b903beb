using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Velvenor.Util.DatabaseTool.Library
{
  /// <remarks/>
  [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [SerializableAttribute()]
  [DebuggerStepThroughAttribute()]
  [DesignerCategoryAttribute("code")]
  [XmlTypeAttribute(AnonymousType = true, Namespace = "http://tempuri.org/ProgramDataSchema.xsd")]
  public class Revision
  {

    /// <remarks/>
    [XmlAttribute("number", DataType="unsignedInt")]
    public uint Number
    {
      get;
      set;
    }

    /// <remarks/>
    [XmlAttribute("updateScript")]
    public string UpdateScriptPath
    {
      get;
      set;
    }

    /// <remarks/>
    public string[] UpdateScriptContent
    {
      get;
      set;
    }

    public InstallState InstallState
    {
      get;
      set;
    }
  }

}
