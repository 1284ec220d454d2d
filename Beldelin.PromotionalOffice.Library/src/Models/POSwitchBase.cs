using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using System;

namespace Beldelin.PromotionalOffice.Library.Models
{
    /// <summary>
    /// Basisclass for ROSwitch
    /// </summary>
    [Serializable()]
    public abstract class POSwitchBase<T> : POChildBase<T>
        where T : POSwitchBase<T>
    {
        #region Constructor
        /// <summary>
        /// Basisconstructor
        /// </summary>
        protected POSwitchBase()
        {
        }
        /// <summary>
        /// ASchild-constructor
        /// </summary>
        /// <param name="asChild">true if the object should be read-write, otherwise false</param>
        protected POSwitchBase(Boolean asChild) : base(asChild) { }
        /// <summary>
        /// Vollständige Constructor
        /// </summary>
        /// <param name="dr">Die aktuelle Zeile der eingelesenen Tabelle</param>
        /// <param name="asChild">Gibt an, ob das Objekt als Child markiert wird</param>
        protected POSwitchBase(SafeDataReader dr, Boolean asChild) : base(dr, asChild) { }
        #endregion

        #region Abstract methods
        /// <summary>
        ///     Hier ist alles was vor dem Lesen der Daten aufgerufen wird
        ///     Üblicherweise eine Methode die alles notwendige am SQLCommand macht
        ///         (Parameter,CommandText, ..)
        /// </summary>
        /// <param name="cm"></param>
        /// <param name="criteria"></param>
        protected abstract void PrepareFetch(Devart.Data.SqlServer.SqlCommand cm, GetByIdCriteria criteria);
        #endregion

        #region Create
        /// <summary>
        /// Create-Methode. Wird aufgerufen wenn eine neues Objekt erstellt wird.
        ///     
        /// dieser Code wird am Client ausgeführt
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            // A new record gets its key here, before any database access, so children created
            // right after can already refer to it; validation runs afterwards so the initial
            // broken rules reflect the fresh state.
            CreateUniqueId();
            CheckValidationRules();
        }
        #endregion

        #region Fetch
        /// <summary>
        /// Workermethode für das Laden anhand der "PrimaryKey"
        /// 
        /// Die Methode wird in abgeleiteten Klassen oft wiederverwendet, 
        /// sind Spezial-Fetchs notwendig wird diese Methode Protected 
        /// und eine andere DataPortal_Fetch-Method implementiert
        /// 
        /// dieser Code wird am Server ausgeführt
        /// </summary>
        /// 
#pragma warning disable CA20
        protected void DataPortal_Fetch(GetByIdCriteria criteria)
        {
            // Only SqlException is translated into DataLayerException; DataNotFoundException from
            // a missing row and any other exception pass through unchanged.
            try
            {

                using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
                {
                    ExecuteFetch(cm.Connection, criteria);
                    PostFetch();
                    // MarkOld runs only after the row was read and PostFetch finished, so an
                    // object whose fetch throws is never flagged as existing in the database.
                    MarkOld();
                }
            }
            catch (Devart.Data.SqlServer.SqlException ex)
            {
                throw new DataLayerException(ex.Message);
            }
        }

        /// <summary>
        /// Führt das Fetchen anhand der PrimaryId aus. Diese Methode kann
        /// in Klassen die diese Objekt ableiten verwendet werden um den
        /// Fetch variabel zu halten. 
        /// </summary>
        /// <param name="cn"></param>
        /// <param name="criteria"></param>
        private void ExecuteFetch(Devart.Data.SqlServer.SqlConnection cn, GetByIdCriteria criteria)
        {
            using (Devart.Data.SqlServer.SqlCommand cm = cn.CreateCommand())
            {
                // The derived class supplies CommandText and parameters; this base class never
                // sets them itself.
                PrepareFetch(cm, criteria);
                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // An empty result is reported as DataNotFoundException carrying the runtime
                    // type and the key; only the first row is read, any further rows are ignored.
                    if (!dr.Read())
                    {
                        throw new DataNotFoundException(string.Format("Object:{0} PrimaryId: {1}", this.GetType(), criteria.PrimaryId));
                    }
                    Fetch(dr);
                }
            }
        }
#pragma warning restore CA20

        protected virtual void PostFetch()
        {
            //dafault empty
        }
        #endregion

        #region Delete
        /// <summary>
        /// Für SelfDelete überlagern
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            // Self-delete reuses the criteria-based delete with the object's own PrimaryId, so
            // both paths run the same ExecuteDelete.
            DataPortal_Delete(new GetByIdCriteria(PrimaryId));
        }

        /// <summary>
        /// Workermethode für das Löschen nach Primäschlüssel
        /// 
        /// dieser Code wird am Server ausgeführt
        /// </summary>
#pragma warning disable CA20
        protected void DataPortal_Delete(GetByIdCriteria criteria)
        {
            try
            {
                using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
                {
                    ExecuteDelete(cm.Connection, criteria);
                }
            }
            catch (Devart.Data.SqlServer.SqlException ex)
            {
                throw new DataLayerException(ex.Message);
            }
        }
#pragma warning restore CA20

        #endregion

        #region Insert
        /// <summary>
        /// Workermethode für das Insert
        /// </summary>
        protected override void DataPortal_Insert()
        {
            try
            {
                using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
                {
                    // The parent row is written before its children so that children can rely on
                    // values PostInsert has taken over, such as a generated ID.
                    ExecuteInsert(cm.Connection);
                    UpdateChildren(cm.Connection);
                    // AfterInsert runs only when the insert and all child updates succeeded, but
                    // still while the connection manager is open.
                    AfterInsert();
                }
            }
            catch (Devart.Data.SqlServer.SqlException ex)
            {
                throw new DataLayerException(ex.Message);
            }
        }

        /// <summary>
        /// Immer überlagern oder leer lassen. Würde oben im Tail gemacht
        /// werden, dann wären wir innerhalb des using
        /// </summary>
        protected virtual void AfterInsert()
        {
        }

        /// <summary>
        /// Wird aufgerufen des InsertProzess, übergeben wird eine vorbereiteter
        /// Command welchem nur mehr noch ausgeführt werden muss.
        /// </summary>
        /// <param name="cn"></param>
        internal void ExecuteInsert(Devart.Data.SqlServer.SqlConnection cn)
        {
            using (Devart.Data.SqlServer.SqlCommand cm = cn.CreateCommand())
            {
                PrepareInsert(cm);
                cm.ExecuteNonQuery();
                // PostInsert receives the executed command so output parameters, e.g. a generated
                // identity, can be read back before the command is disposed.
                PostInsert(cn, cm);
            }
        }

        /// <summary>
        /// Vorbereiteten Command holen und befüllen, Methode der abgeleitenen Klasse
        /// </summary>
        /// <param name="cm"></param>
        protected virtual void PrepareInsert(Devart.Data.SqlServer.SqlCommand cm)
        {
            // Derived classes that can be inserted must override this; the base throws so a
            // missing override fails at the first insert instead of running an empty command.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Die ausgeführte Insertanweisung.Hier kann bei Bedarf z.b. die ID-Spalte aus dem Command bzw. Parameter geholt werden
        /// </summary>
        /// <param name="con"></param>
        /// <param name="cm"></param>
        protected virtual void PostInsert(Devart.Data.SqlServer.SqlConnection con, Devart.Data.SqlServer.SqlCommand cm)
        {

        }
        #endregion

        #region Update
        /// <summary>
        /// Insert- und UpdateAnweisung am SqlCommand in der abgeleiteten Klasse übergeben
        /// </summary>
        protected override void DataPortal_Update()
        {
            try
            {
                using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
                {
                    ExecuteUpdate(cm.Connection);
                    // Children are saved on the same connection after the parent row, mirroring
                    // the insert order.
                    UpdateChildren(cm.Connection);
                }
            }
            catch (Devart.Data.SqlServer.SqlException ex)
            {
                throw new DataLayerException(ex.Message);
            }
        }

        /// <summary>
        /// Update-Methode.
        /// Wird aufgerufen wenn veränderte Objecte Upgedatet werden sollen
        ///     umgeht DataPortal und Reflection
        ///     
        /// dieser Code wird am Server ausgeführt
        /// </summary>
        internal void ExecuteUpdate(Devart.Data.SqlServer.SqlConnection cn)
        {
            // PreUpdate runs before the command is created; AfterUpdate runs after the command is
            // disposed, outside its using block.
            PreUpdate();
            using (Devart.Data.SqlServer.SqlCommand cm = cn.CreateCommand())
            {
                PrepareUpdate(cm);
                cm.ExecuteNonQuery();
                PostUpdate(cm);
            }
            AfterUpdate();
        }

        /// <summary>
        /// Immer überlagern oder leer lassen. Würde oben im Tail gemacht
        /// werden, dann wären wir innerhalb des using
        /// </summary>
        protected virtual void AfterUpdate()
        {
        }

        /// <summary>
        /// Vor der Insert- und UpdateAnweisung aufzurufende Methode
        /// </summary>
        protected virtual void PrepareUpdate(Devart.Data.SqlServer.SqlCommand cm)
        {
            // Same contract as PrepareInsert: must be overridden by every class that can be
            // updated.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Nach der Insert- oder UpdateAnweisung am SqlCommand aufzurufende Methode
        /// </summary>
        protected virtual void PostUpdate(Devart.Data.SqlServer.SqlCommand cm)
        {
        }

        /// <summary>
        /// Vor der Update-Anweisung aufgerufene Methode
        /// </summary>
        protected virtual void PreUpdate()
        {
        }
        #endregion

        #region Static Method

        /// <summary>
        /// Statische Methode um ein neues Object zu holen
        /// </summary>
        /// <returns></returns>
        protected static T NewObject(bool asChild)
        {
            try
            {
                var retVal = DataPortal.Create<T>();
                // MarkAsChild is applied only after DataPortal.Create returned, so
                // DataPortal_Create always runs on a root-state object.
                if (asChild)
                {
                    retVal.MarkAsChild();
                }
                return retVal;
            }
            catch (DataPortalException ex)
            {
                // The inner business exception is rethrown when present so callers see the real
                // cause instead of the DataPortal wrapper.
                if (ex.BusinessException != null)
                    throw ex.BusinessException;
                throw ex;
            }
        }

        /// <summary>
        /// Statische Methode um ein Object nach Primärschlüssel zu holen
        /// 
        /// DataPortalExceptions abfangen und umwandeln
        /// </summary>
        /// <param name="primaryId"></param>
        /// <returns></returns>
        public static T GetByPrimaryId(long primaryId)
        {

            try
            {
                return DataPortal.Fetch<T>(new GetByIdCriteria(primaryId));
            }
            catch (DataPortalException ex)
            {
                // A DataPortalException whose message contains "60002" is turned into
                // DataNotFoundException with just the key; otherwise the inner business exception
                // is preferred, and the original exception is rethrown with its stack trace as a
                // last resort.
                if (ex.Message.Contains("60002"))
                    throw new DataNotFoundException(string.Format("primaryId: {0}", primaryId));
                else if (ex.BusinessException != null)
                    throw ex.BusinessException;
                throw;
            }
        }

        #endregion
    }
}
