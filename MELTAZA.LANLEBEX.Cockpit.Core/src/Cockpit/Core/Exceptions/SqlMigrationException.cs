using System;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Exceptions
{
	/// <summary>
	/// Thrown when the data of an earlier app version could not be carried over into the app
	/// database; the inner exception tells why.
	/// </summary>
	public class SqlMigrationException : Exception
	{
		public SqlMigrationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
