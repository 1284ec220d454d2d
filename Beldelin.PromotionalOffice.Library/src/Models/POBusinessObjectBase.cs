using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Criterias;

namespace Beldelin.PromotionalOffice.Library.Models
{
    /// <summary>
    /// Version 2.0
    /// Standard Businessobjectbasisklasse
    /// 
    /// Die Klasse die alle notwendigen Methoden enthält die es braucht um 
    /// in einer Businessklasse eine Connection zu erstellen, ein BusinessObjekt 
    /// per Fetch zu erstellenn (inkl. Childs), Childs upzudaten ...
    /// 
    /// Vorrausetzung: DataLayer (ConnectionManager)
    /// </summary>
    [Serializable()]
    public abstract class POBusinessObjectBase<T> : POSwitchBase<T>
        where T : POBusinessObjectBase<T>
    {

        #region Constructor
        /// <summary>
        /// The parameterless constructor always creates a root object; child objects must use the
        /// asChild overload.
        /// </summary>
        protected POBusinessObjectBase() : base(false)
        {
        }

        protected POBusinessObjectBase(bool asChild) : base(asChild)
        {
        }

        /// <summary>
        /// Vollständige Constructor
        /// </summary>
        /// <param name="dr">Die aktuelle Zeile der eingelesenen Tabelle</param>
        protected POBusinessObjectBase(SafeDataReader dr) : base(dr, false)
        {
        }

        /// <summary>
        /// Vollständige Constructor
        /// </summary>
        /// <param name="dr">Die aktuelle Zeile der eingelesenen Tabelle</param>
        /// <param name="asChild">Gibt an, ob das Objekt als Child markiert wird</param>
        protected POBusinessObjectBase(SafeDataReader dr, bool asChild) : base(dr, asChild)
        {
        }
        #endregion

        #region ICustomCloneable
        /// <summary>
        /// Copies only the key; overrides add their own fields. The source may be of a different
        /// business type X, so only members of the shared base are accessible here.
        /// </summary>
        public virtual void CopyContent<X>(POBusinessObjectBase<X> source, POBusinessObjectBase<T> target) where X : POBusinessObjectBase<X>
        {
            target.PrimaryId = source.PrimaryId;
        }
        #endregion

    }
}
