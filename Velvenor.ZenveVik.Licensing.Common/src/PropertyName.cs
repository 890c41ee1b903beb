/*
 * Lists the countable quantities a license can carry and maps each one to a German display label.
 * NumDevices has no label of its own and is shown by its enum member name.
 */
namespace Velvenor.ZenveVik.Licensing.Common
{
  public enum PropertyName
  {
    NumHosts,

    NumSites,

    NumApps,

    NumPersons,

    NumDevices
  }

  public class PropertyNameFormatter
  {
    public static string ToString(PropertyName propertyName)
    {
      switch (propertyName)
      {
        case PropertyName.NumHosts:
          {
            return "Anzahl Hosts";
          }
        case PropertyName.NumSites:
          {
            return "Anzahl Sites";
          }
        case PropertyName.NumApps:
          {
            return "Anzahl Applikationen";
          }
        case PropertyName.NumPersons:
          {
            return "Anzahl Personen";
          }
        default:
          {
            // NumDevices reaches this branch, as does any undefined value cast to the enum, which
            // prints as its number.
            return propertyName.ToString();
          }
      }
    }
  }
}
