/*
 * Checks on the server whether any Color row other than a given colour's own row already holds a
 * colour key, and turns a hit into a translated validation error. The static Exists builds the
 * command from key and id, the data portal runs DataPortal_Execute, where a count query sets
 * ColorExists, and the result is read from the command the portal hands back. UniqueColorKeyRule
 * takes key and id from its target, so the target's own id keeps its row out of the count.
 */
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
	/// Counts Color rows with a given key, other than the given colour's own row, on the server
	/// and reports whether any exist.
	/// </summary>
	[Serializable]
	internal class ColorExistsCommand : CommandBase<ColorExistsCommand>
	{
		private static PropertyInfo<string> ColorKeyProperty = RegisterProperty<string>(typeof(ColorExistsCommand), new PropertyInfo<string>("ColorKey"));
		private static PropertyInfo<bool> ColorExistsProperty = RegisterProperty<bool>(typeof(ColorExistsCommand), new PropertyInfo<bool>("ColorExists"));
		private static PropertyInfo<long> ColorIdProperty = RegisterProperty<long>(typeof(ColorExistsCommand), new PropertyInfo<long>("ColorId"));

		private ColorExistsCommand()
		{
		}

		/// <summary>
		/// A null key throws through Guard before any query runs; colorId names the one row the
		/// count leaves out.
		/// </summary>
		private ColorExistsCommand(string colorKey, long colorId)
		{
			Guard.IsNotNull(colorKey, "colorKey");

			ColorKey = colorKey;
			ColorId = colorId;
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

		public long ColorId
		{
			get
			{
				return ReadProperty(ColorIdProperty);
			}
			set
			{
				LoadProperty(ColorIdProperty, value);
			}
		}

		protected override void DataPortal_Execute()
		{
			using (ConnectionManager<SqlConnection> cmgr = Database.GetConnectionManager())
			{
				using (SqlCommand cmd = cmgr.CreateCommand())
				{
					cmd.CommandText = "SELECT COUNT(ColorId) FROM Color WHERE ColorKey = @colorKey AND ColorId <> @colorId";
					cmd.Parameters.Add("@colorKey", SqlType.NVarChar, 255).Value = ColorKey;
					cmd.Parameters.Add("@colorId", SqlType.BigInt).Value = ColorId;
					// COUNT yields an int and 0 when nothing matches, so the cast always has a
					// value; any count of 1 or more sets ColorExists to true.
					var count = (int)cmd.ExecuteScalar();
					ColorExists = count > 0;
				}
			}
		}

		public static bool Exists(string colorKey, long colorId)
		{
			var cmd = new ColorExistsCommand(colorKey, colorId);
			// The portal may return a different instance than it was given, so the answer is read
			// from the returned command and not from the one built above.
			cmd = DataPortal.Execute(cmd);
			return cmd.ColorExists;
		}

		/// <summary>
		/// Flags the primary property when another colour already stores the target's key; the database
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
				// Targets that do not implement IColor get no uniqueness check at all.
				if (target == null)
					return;

				// Any other row counts; the target's own saved row is left out by its id.
				var exists = ColorExistsCommand.Exists(target.ColorKey, target.ColorId);
				if (exists)
				{
					// The error text is looked up by key through the translator service only when
					// a duplicate is found.
					string message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateColorKey");
					context.AddErrorResult(PrimaryProperty, message);
				}
			}
		}
	}
}
