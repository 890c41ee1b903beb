using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    /// <summary>
    /// The JSON answer of every save, delete and job action: Status says whether it worked,
    /// Message is the headline, ErrorMessage and ValidationMessages the details, DetailContent the
    /// rendered validation list, ObjectID/ObjectName the object concerned.
    /// </summary>
    public class RequestResultViewModel
    {
        public RequestResultState Status { get; set; }

        public string Message { get; set; }

        public string ErrorMessage { get; set; }

        public IEnumerable<string> ValidationMessages { get; set; }

        public string DetailContent { get; set; }

        public int ObjectID { get; set; }

        public string ObjectName { get; set; }
    }
}
