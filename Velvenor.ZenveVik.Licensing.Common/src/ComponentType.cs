/*
 * Pairs an enum of licensable components with a formatter that turns each value into a display
 * label, falling back to the enum member name where no label is given.
 */
namespace Velvenor.ZenveVik.Licensing.Common
{
  public enum ComponentType
  {
    ZenveVikLauncher,
    ZenveVikApp,
    ZenveVikUserDevice,
    NetCim6,
    NetUnimex,
    ManagementServer
  }

  public class ComponentTypeFormatter
  {
    public static string ToString(ComponentType componentType)
    {
      switch (componentType)
      {
        case ComponentType.ZenveVikLauncher:
          {
            return "zenveVik:Launcher";
          }
        case ComponentType.ZenveVikApp:
          {
            return "zenveVik:App";
          }
        case ComponentType.ZenveVikUserDevice:
          {
            return "zenveVik:UserDevice";
          }
        case ComponentType.NetCim6:
          {
            return "netCIM 6";
          }
        case ComponentType.NetUnimex:
          {
            return "netUNIMEX";
          }
        default:
          {
            // ManagementServer has no case of its own and comes out here as its member name; an
            // undefined integer cast to the enum comes out as its number.
            return componentType.ToString();
          }
      }
    }
  }
}
