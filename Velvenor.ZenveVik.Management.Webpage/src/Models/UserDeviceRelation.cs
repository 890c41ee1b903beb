/*
 * Holds a mutable user-device link for the web layer and maps it to and from the service object.
 * The service UserDisplayName is stored in UserFullName and written back from it. A round trip
 * therefore keeps that value and does not send the formatted UserDisplayName below.
 */
using System;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class UserDeviceRelation
    {

        public UserDeviceRelation()
        { }

        public int DeviceID { get; set; }

        public string DeviceName { get; set; }

        public int UserResourceID { get; set; }

        public string UserName { get; set; }

        public string UserFullName { get; set; }

        /// <summary>
        /// Formats the full name with the user name in brackets, so "X Y" and "xy" give "X Y (xy)".
        /// string.Format writes a null part as empty text, so a null full name gives " (xy)".
        /// </summary>
        public string UserDisplayName
        {
            get
            {
                return string.Format("{0} ({1})", UserFullName, UserName);
            }
        }

        public bool IsPrimaryRelation { get; set; }

        public static UserDeviceRelation ConvertFromServiceObject(Common.Software.UserDeviceRelation serviceUserDeviceRelation)
        {

            // A null argument fails here with ArgumentNullException, not later with
            // NullReferenceException.
            if (serviceUserDeviceRelation == null)
            {
                throw new ArgumentNullException("serviceUserDeviceRelation");
            }

            return new UserDeviceRelation()
            {
                DeviceID = serviceUserDeviceRelation.DeviceID,
                DeviceName = serviceUserDeviceRelation.DeviceName,
                UserResourceID = serviceUserDeviceRelation.UserResourceID,
                UserName = serviceUserDeviceRelation.UserName,
                UserFullName = serviceUserDeviceRelation.UserDisplayName,
                IsPrimaryRelation = serviceUserDeviceRelation.IsPrimaryRelation
            };
        }

        /// <summary>
        /// Copies every field as it is, with no validation, so null names pass through unchanged.
        /// </summary>
        public Common.Software.UserDeviceRelation ConvertToServiceObject()
        {
            return new Common.Software.UserDeviceRelation()
            {
                DeviceID = this.DeviceID,
                DeviceName = this.DeviceName,
                UserResourceID = this.UserResourceID,
                UserName = this.UserName,
                UserDisplayName = this.UserFullName,
                IsPrimaryRelation = this.IsPrimaryRelation
            };
        }

    }
}
