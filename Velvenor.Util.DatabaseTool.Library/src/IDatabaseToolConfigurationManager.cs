/*
 * Contract for loading and completing the tool configuration from a file path.
 */
namespace Velvenor.Util.DatabaseTool.Library
{
    public interface IDatabaseToolConfigurationManager
    {
        DatabaseToolConfiguration GetConfiguration(string configurationFile);
    }
}
