/*
 * Loads one CountryCodeList that maps each Country row's id to the code stored in the column named
 * after the requested list type. Execute runs the command through the data portal on the client
 * and calls DataPortal_Execute directly elsewhere, then returns the filled _result.
 */
using System;
using System.Text;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.Lists
{
	/// <summary>
	/// Command which gets country code list in list 
	/// </summary>
	[Serializable]
	class GetCountryCodeListCommand : CommandBase<GetCountryCodeListCommand>
	{
		#region Constructor

		private GetCountryCodeListCommand(CountryCodeList.CountryCodeListTypeEnum listType)
		{
			_listType = listType;
		}
		#endregion

		#region Fields
		private CountryCodeList _result;
		private readonly CountryCodeList.CountryCodeListTypeEnum _listType;
		#endregion

		#region Factory Methods

		public static CountryCodeList Execute(CountryCodeList.CountryCodeListTypeEnum listType)
		{
			var command = new GetCountryCodeListCommand(listType);

			if (ApplicationContext.ExecutionLocation == ApplicationContext.ExecutionLocations.Client)
			{
				try
				{
					// The portal returns a different command instance, so it is reassigned before
					// _result is read; portal errors are unwrapped to their business exception.
					command = DataPortal.Execute(command);
				}
				catch (DataPortalException de)
				{
					throw de.BusinessException;
				}
			}
			else
			{
				command.DataPortal_Execute();
			}

			return command._result;
		}



		#endregion
		#region Data Access

		protected override void DataPortal_Execute()
		{
			_result = new CountryCodeList(_listType);
			using (var manager = Database.GetConnectionManager())
			{				
				using (var cmd = manager.CreateCommand())
				{
					// The enum member name is the column name, e.g. IsoCode31662 selects
					// [Country].[IsoCode31662].
					cmd.CommandText = string.Format(@"
SELECT 
    [Country].[CountryId],
    [Country].[{0}] FROM [Country]", _listType.ToString());
					using (var dr = cmd.ExecuteReader())
					{
						while (dr.Read())
						{
							_result.Add(dr.GetInt32(0), dr.GetString(1));
						}
					}
				} 
			}
		}	   

		#endregion

	}
}
