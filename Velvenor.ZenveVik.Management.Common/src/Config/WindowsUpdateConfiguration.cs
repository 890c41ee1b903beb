/*
 * Serializable data contract that carries whether Windows Update handling is enabled.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Config
{
	[DataContract]
	public class WindowsUpdateConfiguration
	{
		[DataMember]
		public bool Enabled { get; set; }
	}
}
