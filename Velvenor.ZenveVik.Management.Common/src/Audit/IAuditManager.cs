using Velvenor.ZenveVik.Management.Common.Staging;

namespace Velvenor.ZenveVik.Management.Common.Audit
{
	/// <summary>
	/// Предоставляет дополнительные интерфейсы для работы с аудитом.
	/// </summary>
	public interface IAuditManager
	{
		/// <summary>
		/// Получить список записей журнала аудита.
		/// </summary>
		/// <param name="dataRequest">Условия получения данных.</param>
		/// <returns>Список записей журнала аудита.</returns>
		ListResult<AuditLogEntry> ReadAllLogs(DataRequest dataRequest, string searchString);
	}
}
