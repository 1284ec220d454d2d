/*
 * Read-only list of every Color row's id and key, filled through the data portal. Each GetColor
 * call runs GetList again, which queries the whole table, then wraps the matching pair in a small
 * IColor object or returns null when none matches.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	using System;
	using System.Linq;
	using System.Text;

	using Csla;

	using Devart.Data.SqlServer;

	using Beldelin.PromotionalOffice.Common;
	using Beldelin.PromotionalOffice.DataLayer;
	using Beldelin.PromotionalOffice.Library.Interfaces;

	[Serializable]
	public class ColorKeys : NameValueListBase<long, string>
	{
		private ColorKeys()
		{
		}

		private void DataPortal_Fetch()
		{
			// The list is read-only and raises change events by default, so both are switched off
			// to let Add fill it and restored to their earlier values afterwards.
			var oldLockValue = IsReadOnly;
			var old = RaiseListChangedEvents;
			IsReadOnly = false;
			RaiseListChangedEvents = false;
			using (var cmgr = Database.GetConnectionManager())
			{
				using (var cmd = cmgr.CreateCommand())
				{
					cmd.CommandText = "SELECT ColorId, ColorKey from Color";
					using (var dtReader = cmd.ExecuteReader())
					{
						while (dtReader.Read())
						{
							// Column 0 is read as the long key and column 1 as the string value,
							// in the order of the SELECT above.
							Add(new NameValuePair(dtReader.GetInt64(0), dtReader.GetString(1)));
						}
					}
				}
			}

			IsReadOnly = oldLockValue;
			RaiseListChangedEvents = old;
		}

		public static ColorKeys GetList()
		{
			return DataPortal.Fetch<ColorKeys>();
		}

		public static IColor GetColor(long colorId)
		{
			var colorKey = ColorKeys.GetList().GetItemByKey(colorId);
			if (colorKey != null)
				return new ColorDef(colorKey);
			return null;
		}

		public static IColor GetColor(string nocolor)
		{
			Guard.IsNotNull(nocolor, "nocolor");
			// Searches by key text, not by id; gives null when no pair has that value.
			var colorKey = ColorKeys.GetList().GetItemByValue(nocolor);
			if (colorKey != null)
				return new ColorDef(colorKey);
			return null;
		}

		/// <summary>
		/// Immutable IColor view of one id/key pair, copied from the list entry when it is built.
		/// </summary>
		private class ColorDef : IColor
		{
			private readonly long _colorId;
			private readonly string _colorKey;

			internal ColorDef(NameValuePair nameValuePair)
			{
				_colorId = nameValuePair.Key;
				_colorKey = nameValuePair.Value;
			}

			public long ColorId
			{
				get { return _colorId; }
			}

			public string ColorKey
			{
				get { return _colorKey; }
			}
		}
	}
}
