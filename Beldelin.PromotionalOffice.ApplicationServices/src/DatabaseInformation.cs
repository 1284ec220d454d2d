/*
 * Holds a read-only snapshot of one company's database record: its id, name, database Guid,
 * optional rights value and disabled flag. Every value is set once in the constructor and exposed
 * only through getters, and the class is marked serializable.
 */
using System;

namespace Beldelin.PromotionalOffice.ApplicationServices
{
	[Serializable]
	public class DatabaseInformation
	{
		private readonly int _companyId;
		private readonly string _companyName;
		private readonly Guid _databaseIdentifier;
		/// <summary>
		/// Null means no rights value was supplied, and the getter returns it unchanged.
		/// </summary>
		private readonly long? _companyRights;
		private readonly bool _companyAccountDisabled;

		public DatabaseInformation(int companyId, string companyName, Guid databaseIdentifier, long? companyRights, bool companyAccountDisabled)
		{
			_companyId = companyId;
			_companyName = companyName;
			_databaseIdentifier = databaseIdentifier;
			_companyRights = companyRights;
			_companyAccountDisabled = companyAccountDisabled;
		}

		public int CompanyId
		{
			get { return _companyId; }
		}

		public string CompanyName
		{
			get { return _companyName; }
		}

		public Guid DatabaseIdentifier
		{
			get { return _databaseIdentifier; }
		}

		public long? CompanyRights
		{
			get { return _companyRights; }
		}

		public bool CompanyAccountDisabled
		{
			get { return _companyAccountDisabled; }
		}
	}
}
