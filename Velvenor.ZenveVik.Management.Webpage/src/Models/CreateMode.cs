/*
 * Creation modes, with Create as 0 and Integrate as 1.
 */
namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum CreateMode
    {
        Create = 0,
        Integrate = 1
    }
}
