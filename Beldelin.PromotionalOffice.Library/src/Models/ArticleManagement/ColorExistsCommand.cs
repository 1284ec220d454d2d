namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;

	using Csla;
	using Csla.Data;
	using Csla.Core;
	using Csla.Rules;

	using Devart.Data.SqlServer;

	using Beldelin.PromotionalOffice.Common;
	using Beldelin.PromotionalOffice.DataLayer;
	using Beldelin.PromotionalOffice.Module.Translator;

	/// <summary>
	/// Counts Color rows with a given key on the server and reports whether any exist.
	/// </summary>
	[Serializable]
	internal class ColorExistsCommand : CommandBase<ColorExistsCommand>
	{
		private static PropertyInfo<string> ColorKeyProperty = RegisterProperty<string>(typeof(ColorExistsCommand), new PropertyInfo<string>("ColorKey"));
		private static PropertyInfo<bool> ColorExistsProperty = RegisterProperty<bool>(typeof(ColorExistsCommand), new PropertyInfo<bool>("ColorExists"));

		private ColorExistsCommand()
		{
		}

		private ColorExistsCommand(string colorKey)
		{
			Guard.IsNotNull(colorKey, "colorKey");

			ColorKey = colorKey;
		}

		public string ColorKey
		{
			get
			{
				return ReadProperty(ColorKeyProperty);
			}
			set
			{
				LoadProperty(ColorKeyProperty, value);
			}
		}

		public bool ColorExists
		{
			get
			{
				return ReadProperty(ColorExistsProperty);
			}
			set
			{
				LoadProperty(ColorExistsProperty, value);
			}
		}

		protected override void DataPortal_Execute()
		{
			using (ConnectionManager<SqlConnection> cmgr = Database.GetConnectionManager())
			{
				using (SqlCommand cmd = cmgr.CreateCommand())
				{
					cmd.CommandText = "SELECT COUNT(ColorId) FROM Color WHERE ColorKey = @colorKey";
					cmd.Parameters.Add("@colorKey", SqlType.NVarChar, 255).Value = ColorKey;
					// COUNT returns a SQL int, so the unboxing cast to int matches; zero rows
					// yields zero and a false result.
					var count = (int)cmd.ExecuteScalar();
					ColorExists = count > 0;
				}
			}
		}

		public static bool Exists(string colorKey)
		{
			var cmd = new ColorExistsCommand(colorKey);
			cmd = DataPortal.Execute(cmd);
			return cmd.ColorExists;
		}

		/// <summary>
		/// Flags the primary property when the target's colour key is already stored; the database
		/// query runs every time the rule fires.
		/// </summary>
		public class UniqueColorKeyRule : BusinessRule
		{
			public UniqueColorKeyRule(IPropertyInfo primaryProperty)
				: base(primaryProperty)
			{
				InputProperties = new List<IPropertyInfo> { PrimaryProperty };
			}

			protected override void Execute(RuleContext context)
			{
				var target = context.Target as Beldelin.PromotionalOffice.Library.Interfaces.IColor;
				// Targets that do not implement IColor are skipped without an error.
				if (target == null)
					return;

				// Any existing row counts, including the target's own saved row, so an unchanged
				// key on a stored colour also matches.
				var exists = ColorExistsCommand.Exists(target.ColorKey);
				if (exists)
				{
					string message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateColorKey");
					context.AddErrorResult(PrimaryProperty, message);
				}
			}
		}
	}
}
