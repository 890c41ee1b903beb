using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Audit
{
	/// <summary>
	/// Одна запись аудита.
	/// </summary>
	[DataContract]
	public class AuditLogEntry
	{
		/// <summary>
		/// Время записи.
		/// </summary>
		[DataMember] public DateTime Date { get; set; }

		/// <summary>
		/// Инициатор.
		/// </summary>
		[DataMember] public string UserName { get; set; }

		/// <summary>
		/// Тип действия, которое нужно записать в БД.
		/// </summary>
		[DataMember] public int ActionType { get; set; }

		/// <summary>
		/// Флаг ошибки выполнения этого действия.
		/// </summary>
		[DataMember] public bool ActionFailed { get; set; }

		/// <summary>
		/// Объект взаимодействия.
		/// </summary>
		[DataMember] public string ResourceName { get; set; }

		/// <summary>
		/// Данные, связанные с объектом взаимодействия.
		/// </summary>
		[DataMember] public string Data { get; set; }

		/// <summary>
		/// Описание ошибки, если произошла ошибка.
		/// </summary>
		[DataMember] public string ErrorMessage { get; set; }

		/// <summary>
		/// Комментарий.
		/// </summary>
		[DataMember] public string Comment { get; set; }
	}
}
