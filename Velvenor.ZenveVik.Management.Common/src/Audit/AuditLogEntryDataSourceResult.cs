using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Audit
{
	/// <summary>
	/// Коллекция записей аудита с полем, отвечающим за количество записей,
	/// подходящих под определенный фильтр.
	/// </summary>
	[DataContract]
	public class AuditLogEntryDataSourceResult
	{
		/// <summary>
		/// Коллекция записей аудита.
		/// </summary>
		[DataMember]
		public ICollection<AuditLogEntry> auditLogs { get; set; }

		/// <summary>
		/// Количество записей, подходящих по условию фильтра.
		/// </summary>
		[DataMember]
		public int TotalEntries { get; set; }
	}
}
