/*
 * Provides the common root-list behaviour. The list loads itself from a reader or through Fetch
 * and PrepareFetch overrides, saves by deleting removed children and then updating the rest over
 * one connection, and unwraps data portal errors on Save.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Security;
using Beldelin.PromotionalOffice.DataLayer;
using System.Security;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
	[Serializable]
	public abstract class PORootListBase<T, C> : POBusinessListBase<T, C>
		where T : PORootListBase<T, C> 
		where C : POChildBase<C>
	{
		#region Contructor

		protected PORootListBase()
		{
		}

		/// <summary>
		/// Fetch is virtual and runs inside the base constructor, so an override runs before the
		/// body of the derived constructor and must not depend on anything that body sets.
		/// </summary>
		protected PORootListBase(SafeDataReader dr)
		{
			Fetch(dr);
		}

		#endregion

		#region Data Access

		[RunLocal]
		protected override void DataPortal_Create()
		{
		}

		/// <summary>
		/// Used only when a subclass overrides PrepareFetch and Fetch; otherwise both throw
		/// NotImplementedException.
		/// </summary>
		protected void DataPortal_Fetch()
		{
			using (var cm = Database.GetConnectionManager())
			{
				using (var cmd = cm.CreateCommand())
				{
					PrepareFetch(cmd);

					using (var dr = new SafeDataReader(cmd.ExecuteReader()))
					{
						Fetch(dr);
					}
				}
			}
		}

		protected virtual void Fetch(SafeDataReader dr)
		{
			throw new NotImplementedException();
		}

		protected virtual void PrepareFetch(SqlCommand cm)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Deleted children go first so their rows are removed before the others are written.
		/// DeletedList is then cleared so a later save does not delete them again. Each remaining
		/// child receives default(C) as its parent.
		/// </summary>
		protected override void DataPortal_Update()
		{
			RaiseListChangedEvents = false;

			using (var cm = Database.GetConnectionManager())
			{
				// process deleted records first
				foreach (C child in DeletedList)
				{
					child.DeleteSelf(cm.Connection);
				}
				DeletedList.Clear();

				// process all updates
				foreach (C child in this)
				{
					child.Update<C>(cm.Connection, default(C));
				}
			}

			RaiseListChangedEvents = true;
		}

		#endregion

		#region Factory Methods

		[SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures",
			Justification = "Required pattern for CSLA")]
		public static T NewList()
		{
			// IsAllowedDo returns true for every access type, so this check passes.
			if (!IsAllowedDo(AccessType.create))
				throw new SecurityException("User not authorized to create");

			return DataPortal.Create<T>();
		}

		public static bool IsAllowedDo(AccessType accessType)
		{
			return true;
		}

		#endregion

		/// <summary>
		/// Replaces the base Save so that a DataPortalException reaches callers as its inner
		/// business exception.
		/// </summary>
		public new T Save()
		{
			try
			{
				return base.Save();
			}
			catch (DataPortalException ex)
			{
				throw ex.BusinessException;
			}
		}
	}
}
