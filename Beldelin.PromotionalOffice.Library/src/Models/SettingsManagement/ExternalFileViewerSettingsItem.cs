/*
 * Maps one row of the ExternalFileViewerSettings table as a CSLA child object, holding a name, a
 * file path, a header-line flag and an optional user id. Create starts a blank instance and Fetch
 * fills one from a reader positioned on a row, both through the child data portal. When the parent
 * saves, the data portal calls Child_Insert, Child_Update or Child_DeleteSelf. The private
 * _timestamp links these steps: it is captured on fetch or insert, must match in the update and
 * delete WHERE clauses, and is refreshed after each update.
 */
using System;
using System.Text;

namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement{
	#region << Using >>

	using System;
    using System.Data;
    using System.Xml.Serialization;

    using Csla;
    using Csla.Data;
    using Csla.Core;
    using Csla.Rules;
    using Csla.Rules.CommonRules;

    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.DataLayer;
    using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
    using Beldelin.PromotionalOffice.Library.Properties;

    using Devart.Data.SqlServer;

    #endregion

    [Serializable]
    public class ExternalFileViewerSettingsItem : DisposableBusinessBase<ExternalFileViewerSettingsItem>
    {
		#region << fields >>
		
		private static readonly PropertyInfo<long> ExternalFileViewerSettingsIdProperty = RegisterProperty<long>(p => p.ExternalFileViewerSettingsId);
		private static readonly PropertyInfo<string> FilePathProperty = RegisterProperty<string>(p => p.FilePath);
		private static readonly PropertyInfo<bool> HasHeaderLineProperty = RegisterProperty<bool>(p => p.HasHeaderLine);
		private static readonly PropertyInfo<long?> UserIdProperty = RegisterProperty<long?>(p => p.UserId);
		private static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);

		/// <summary>
		/// Row version from the TIMESTAMP column. It is kept out of the registered properties, so
		/// binding and rules never see it. It must hold the row's current value, or updates and
		/// deletes match no row.
		/// </summary>
		private Byte[] _timestamp;

		#endregion

		#region << properties >>

		public long ExternalFileViewerSettingsId
		{
			get { return GetProperty(ExternalFileViewerSettingsIdProperty); }
			set { SetProperty(ExternalFileViewerSettingsIdProperty, value); }
		}

		public string FilePath
		{
			get { return GetProperty(FilePathProperty); }
			set { SetProperty(FilePathProperty, value); }
		}

		public bool HasHeaderLine
		{
			get { return GetProperty(HasHeaderLineProperty); }
			set { SetProperty(HasHeaderLineProperty, value); }
		}

		public long? UserId
		{
			get { return GetProperty(UserIdProperty); }
			set { SetProperty(UserIdProperty, value); }
		}

		public string Name
		{
			get { return GetProperty(NameProperty); }
			set { SetProperty(NameProperty, value); }
		}

		#endregion

		#region << business rules >>

		protected override void AddBusinessRules()
		{
			base.AddBusinessRules();

			// Name and path are required, and their length caps match the column widths in the SQL
			// below: 255 and 1024 characters.
			BusinessRules.AddRule(new Required(NameProperty));
			BusinessRules.AddRule(new POMaxLength(NameProperty, 255));
			BusinessRules.AddRule(new Required(FilePathProperty));
			BusinessRules.AddRule(new POMaxLength(FilePathProperty, 1024));
			// The path must start with a drive letter and colon or a \\server\share prefix, and
			// its last segment must contain exactly one dot. For example, C:\data\report.csv
			// passes, while C:\data\report and C:\data\my.report.csv fail.
			BusinessRules.AddRule(new PORegExMatch(FilePathProperty, @"^(?:\b[a-zA-Z]:|\\\\[a-z0-9_.$]+\\[a-z0-9_.$]+)\\(?:[^\\/:*?""<>|\r\n]+\\)*[^\\/:*?""<>|\r\n.]*[.][^\\/:*?""<>|\r\n.]*(?<lineEnd>$|\r\n)"));

		}

		#endregion

		#region << factory methods >>

		/// <summary>
		/// Private, so instances come only from the data portal factories, which then call
		/// Child_Create or Child_Fetch.
		/// </summary>
		private ExternalFileViewerSettingsItem()
		{ /* Require use of factory methods */ }

		public static ExternalFileViewerSettingsItem Create()
		{
		    return DataPortal.CreateChild<ExternalFileViewerSettingsItem>();
		}

		protected override void Child_Create()
		{
		    base.Child_Create();
		}

		public static ExternalFileViewerSettingsItem Fetch(SafeDataReader dr)
		{
		    return DataPortal.FetchChild<ExternalFileViewerSettingsItem>(dr);
		}

		/// <summary>
		/// Reads columns by position, so the caller's query must return id, name, path, header
		/// flag, user id and timestamp in that order. BypassPropertyChecks loads the values without
		/// running rules or authorization checks.
		/// </summary>
		private void Child_Fetch(SafeDataReader dr)
		{
		    using (BypassPropertyChecks)
		    {
				ExternalFileViewerSettingsId = dr.GetInt64(0);
				Name = dr.GetString(1);
				FilePath = dr.GetString(2);
				HasHeaderLine = dr.GetBoolean(3);
				UserId = (long?)dr.GetValue(4);
				_timestamp = (Byte[])dr.GetValue(5);

			}
		}

		private void Child_Insert()
		{
		    using (var ctx = Database.GetConnectionManager())
		    {
				using (var cmd = ctx.CreateCommand())
				{
				    cmd.CommandType = CommandType.Text;
				    // In the same batch, the trailing SELECT uses SCOPE_IDENTITY to read back the
				    // generated id and the new row version into output parameters. Without them, a
				    // later update or delete on this object would have no key or version to match.
				    cmd.CommandText = @"
INSERT INTO [ExternalFileViewerSettings]
        (
         [Name],
         [FilePath],
         [HasHeaderLine],
         [UserId]
        )
VALUES
        (
         @Name, -- Name - varchar(255)
         @FilePath, -- FilePath - varchar(1024)
         @HasHeaderLine, -- HasHeaderLine - bit
         @UserId -- UserId - bigint
        )

SELECT 
	@NewExternalFileViewerSettingsId = [ExternalFileViewerSettingsId],
	@NewTimestamp = [TIMESTAMP]
FROM   
	[ExternalFileViewerSettings]
WHERE  
	[ExternalFileViewerSettingsId] = SCOPE_IDENTITY()";

				    using (BypassPropertyChecks)
				    {
				        cmd.Parameters.Add("Name", SqlType.VarChar, 255).Value = Name;
				        cmd.Parameters.Add("FilePath", SqlType.VarChar, 1024).Value = FilePath;
				        cmd.Parameters.Add("HasHeaderLine", SqlType.Bit).Value = HasHeaderLine;
				        // A missing UserId is sent as DBNull so the column is stored as NULL.
				        cmd.Parameters.Add("UserId", SqlType.BigInt).Value = UserId.HasValue ? (object) UserId : DBNull.Value;
						cmd.Parameters.Add("NewExternalFileViewerSettingsId", SqlType.BigInt).Direction = ParameterDirection.Output;
						cmd.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = ParameterDirection.Output;
						cmd.ExecuteNonQuery();
				        ExternalFileViewerSettingsId = (long) cmd.Parameters["NewExternalFileViewerSettingsId"].Value;
						_timestamp = (byte[]) cmd.Parameters["NewTimestamp"].Value;
				    }
				}
			}
		}

		private void Child_Update()
		{
		    using (var ctx = Database.GetConnectionManager())
		    {
				using (var cmd = ctx.CreateCommand())
				{
        	        cmd.CommandType = CommandType.Text;
        	        // The UPDATE matches only while the stored TIMESTAMP still equals the one this
        	        // object holds. The trailing SELECT then reads the version the UPDATE
        	        // produced.
        	        cmd.CommandText = @"
UPDATE [ExternalFileViewerSettings]
SET 
    [Name] = @Name,
    [FilePath] = @FilePath,
    [HasHeaderLine] = @HasHeaderLine,
    [UserId] = @UserId
WHERE
        [ExternalFileViewerSettingsId] = @ExternalFileViewerSettingsId
    AND
        [TIMESTAMP] = @timestamp

SELECT
    @NewTimestamp = [TIMESTAMP]
FROM
    [ExternalFileViewerSettings]
WHERE
    [ExternalFileViewerSettingsId] = @ExternalFileViewerSettingsId";
				    using (BypassPropertyChecks)
				    {
				        cmd.Parameters.Add("ExternalFileViewerSettingsId", SqlType.BigInt).Value = ExternalFileViewerSettingsId;
				        cmd.Parameters.Add("timestamp", SqlType.Timestamp).Value = _timestamp;
				        cmd.Parameters.Add("Name", SqlType.VarChar, 255).Value = Name;
				        cmd.Parameters.Add("FilePath", SqlType.VarChar, 1024).Value = FilePath;
				        cmd.Parameters.Add("HasHeaderLine", SqlType.Bit).Value = HasHeaderLine;
				        cmd.Parameters.Add("UserId", SqlType.BigInt).Value = UserId.HasValue ? (object) UserId : DBNull.Value;
						cmd.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = ParameterDirection.Output;
						// Zero affected rows means the id and timestamp pair no longer matched, so
						// the save is rejected instead of overwriting another change. In that case
						// _timestamp keeps its old value.
						if (cmd.ExecuteNonQuery() == 0)
							throw new DBConcurrencyException("The row was changed or deleted by another user since it was read.");
						_timestamp = (byte[]) cmd.Parameters["NewTimestamp"].Value;
					}
				}
			}
		}

		private void Child_DeleteSelf()
		{
		    using (var ctx = Database.GetConnectionManager())
		    {
				using (var cmd = ctx.CreateCommand())
				{
        	        cmd.CommandType = CommandType.Text;
        	        // Uses the same id and row-version match as Child_Update, so a row changed
        	        // since it was read is not removed.
        	        cmd.CommandText = @"
DELETE [ExternalFileViewerSettings]
WHERE
        [ExternalFileViewerSettingsId] = @ExternalFileViewerSettingsId
    AND
        [TIMESTAMP] = @timestamp";
				    using (BypassPropertyChecks)
				    {
				        cmd.Parameters.Add("ExternalFileViewerSettingsId", SqlType.BigInt).Value = ExternalFileViewerSettingsId;
				        cmd.Parameters.Add("timestamp", SqlType.Timestamp).Value = _timestamp;
                        cmd.ExecuteNonQuery();
					}
				}
			}
		}

		#endregion
	}
}
