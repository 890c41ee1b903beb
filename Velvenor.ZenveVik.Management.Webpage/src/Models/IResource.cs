/*
 * Gives a resource model a settable integer ID.
 */
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public interface IResource
    {
        int ID { get; set; }
    }
}
