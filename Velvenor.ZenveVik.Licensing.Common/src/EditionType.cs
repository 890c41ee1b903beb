/*
 * Maps each edition of the enum below to a display string; the six named cases return a literal,
 * and any other value uses the enum's own name.
 */
namespace Velvenor.ZenveVik.Licensing.Common
{
   /// <summary>
   /// Members carry implicit values in declaration order, from Demo as 0 to AdvancedPlus as 8.
   /// </summary>
   public enum EditionType
  {
    Demo,
    Standard,
    Professional,    
    Enterprise,
    Free,
    Lite,
    Basic,
    Advanced,
    AdvancedPlus
  }

  public class EditionTypeFormatter
  {
    public static string ToString(EditionType editionType)
    {
      switch (editionType)
      {
        case EditionType.Demo:
          {
            return "Demo";
          }
        case EditionType.Standard:
          {
            return "Standard";
          }
        case EditionType.Professional:
          {
            return "Professional";
          }        
        case EditionType.Enterprise:
          {
            return "Enterprise";
          }
        case EditionType.Free:
          {
            return "Free";
          }
        case EditionType.Lite:
          {
            return "Lite";
          }
        // Basic, Advanced and AdvancedPlus land here and come back as their member names, for
        // example "AdvancedPlus"; a number outside the enum comes back as its digits.
        default:
          {
            return editionType.ToString();
          }
      }
    }
  }
}
