/*
 * Maps one predefined text entry, a display text with two decimal amounts labelled EK and VK,
 * between the database and a CSLA child object. Rows are read by column name from
 * PreDefindTextView into the properties. Inserts and updates go through stored procedures whose
 * parameters are filled from the same properties. A row-version timestamp read on fetch is sent
 * with each update and replaced from output parameters afterwards. Deletes use a plain SQL
 * statement keyed only by the id in the criteria, and new entries start through NewObject while
 * loaded ones come through GetObject.
 */
#region

using System;
using System.Linq.Expressions;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.PreDefindText.Queries;
using Beldelin.PromotionalOffice.Library.TableEnums;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.PreDefindText
{
    [Serializable]
    public class PreDefindText : POChildBase<PreDefindText>
    {
        #region static Infrastruktur

        /// <summary>
        /// Registered CSLA property metadata; the public properties below read and write through
        /// these fields with GetProperty and SetProperty, so rules and change tracking apply to
        /// them.
        /// </summary>
        private static readonly PropertyInfo<string> PredefinedTextShowProperty =
            RegisterProperty<string>(p => p.PredefinedTextShow);

        private static readonly PropertyInfo<decimal> PredifinedTextEKProperty =
            RegisterProperty<decimal>(p => p.PredifinedTextEK);

        private static readonly PropertyInfo<decimal> PredifinedTextVKProperty =
            RegisterProperty<decimal>(p => p.PredifinedTextVK);

        #endregion

        #region Properties

        public string PredefinedTextShow
        {
            get { return GetProperty(PredefinedTextShowProperty); }
            set { SetProperty(PredefinedTextShowProperty, value); }
        }

        public decimal PredifinedTextEK
        {
            get { return GetProperty(PredifinedTextEKProperty); }
            set { SetProperty(PredifinedTextEKProperty, value); }
        }

        public decimal PredifinedTextVK
        {
            get { return GetProperty(PredifinedTextVKProperty); }
            set { SetProperty(PredifinedTextVKProperty, value); }
        }

        #endregion

        #region Common Methods

        /// <summary>
        /// Only the display text has a rule: it must be non-empty for the object to be valid. The
        /// two amounts accept any decimal, including zero and negative values.
        /// </summary>
        protected override void AddCustomRules()
        {
            BusinessRules.AddRule(new Required(PredefinedTextShowProperty));
        }

        #endregion

        #region Constructores

        /// <summary>
        /// The constructors without a reader build a child by default; the reader overloads pass
        /// the reader, at its current row, on to the base class.
        /// </summary>
        protected PreDefindText() : base(true) { }

        protected PreDefindText(bool asChild) : base(asChild) { }

        protected PreDefindText(SafeDataReader dr) : base(dr, true) { }

        protected PreDefindText(SafeDataReader dr, bool asChild) : base(dr, asChild) { }

        #endregion

        #region Datenkapselung

        /// <summary>
        /// Row version of the stored row, in the eight-byte size of a SQL Server timestamp. New
        /// items start with a fresh array; the value then comes from the view on fetch and from
        /// output parameters after insert and update.
        /// </summary>
        private byte[] timestamp = new byte[8];

        protected override void FetchObject(SafeDataReader dr)
        {
            // BypassPropertyChecks lets the loaded values be set without the authorization and
            // rule checks that SetProperty would otherwise run.
            using (BypassPropertyChecks)
            {
                PrimaryId = dr.GetInt64(PreDefindTextViewColumns.PredefinedTextId.ToString());
                PredefinedTextShow = dr.GetString(PreDefindTextViewColumns.PredefinedTextShow.ToString());
                PredifinedTextEK = dr.GetDecimal(PreDefindTextViewColumns.PredifinedTextEK.ToString());
                PredifinedTextVK = dr.GetDecimal(PreDefindTextViewColumns.PredifinedTextVK.ToString());

                // Cast directly, so the view must return a binary TIMESTAMP column; a missing
                // column or a DBNull value fails here.
                timestamp = (byte[]) dr[PreDefindTextViewColumns.TIMESTAMP.ToString()];
            }
        }

        protected override void PrepareInsert<Tp>(SqlCommand cm, Tp parent)
        {
            using (BypassPropertyChecks)
            {

                SQLPreDefindText.CreateNew.PrepareSqlCommand(cm);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                    CSLA_PredefindText_InsertParameter.PredefinedTextShow),
                    PredefinedTextShow);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                    CSLA_PredefindText_InsertParameter.PredifinedTextEK),
                    PredifinedTextEK);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                    CSLA_PredefindText_InsertParameter.PredifinedTextVK),
                    PredifinedTextVK);

                // The current PrimaryId goes in, but the parameter is made an output so the
                // procedure can return the new id, which PostInsert reads.
                var parameter =  cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                    CSLA_PredefindText_InsertParameter.PredefinedTextId),
                    PrimaryId);

                parameter.Direction = System.Data.ParameterDirection.Output;

                // This parameter is also an output, typed as Timestamp, so the row version the
                // database assigns to the new row comes back together with the id.
                parameter = cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                    CSLA_PredefindText_InsertParameter.Timestamp),
                timestamp);
                parameter.Direction = System.Data.ParameterDirection.Output;
                parameter.SqlType = SqlType.Timestamp;
            }
        }

        /// <summary>
        /// Reads the output parameters of the command that PrepareInsert filled, once that command
        /// has run. It copies the generated id and row version so that later updates and deletes
        /// address the stored row.
        /// </summary>
        protected override void PostInsert<Tp>(SqlConnection con, SqlCommand cm, Tp parent)
        {
            using (BypassPropertyChecks)
            {
                PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(
                        CSLA_PredefindText_InsertParameter.
                            PredefinedTextId)].Value;

                timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_PredefindText_InsertParameter.Timestamp)].Value;
            }
        }

        protected override void PrepareUpdate<Tp>(SqlCommand cm, Tp parent)
        {
            using (BypassPropertyChecks)
            {

                SQLPreDefindText.Update.PrepareSqlCommand(cm);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                    CSLA_PredefindText_UpdateParameter.PredefinedTextId),
                     PrimaryId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                    CSLA_PredefindText_UpdateParameter.PredefinedTextShow),
                    PredefinedTextShow);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                    CSLA_PredefindText_UpdateParameter.PredifinedTextEK),
                    PredifinedTextEK);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                    CSLA_PredefindText_UpdateParameter.PredifinedTextVK),
                    PredifinedTextVK);
                // The last known row version goes in as an input. NewTimestamp is seeded with the
                // same bytes but is an output that receives the version after the update.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                    CSLA_PredefindText_UpdateParameter.Timestamp),
                    timestamp);

                var parameter =
                    cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                        CSLA_PredefindText_UpdateParameter.NewTimestamp),
                        timestamp);

                parameter.Direction = System.Data.ParameterDirection.Output;
                parameter.SqlType = SqlType.Timestamp;
            }
        }

        /// <summary>
        /// Keeps the returned row version; without this step the next update would send the version
        /// that this update replaced.
        /// </summary>
        protected override void PostUpdate<Tp>(SqlCommand cm, Tp parent)
        {
            timestamp = (byte[]) cm.Parameters[SQLParams.CreateParamString(CSLA_PredefindText_UpdateParameter.NewTimestamp)].Value;
        }

        protected override void PrepareDelete(SqlCommand cm, GetByIdCriteria criteria)
        {
            SQLPreDefindText.Delete.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                PreDefindTextViewColumns.PredefinedTextId), criteria.PrimaryId);
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// RunLocal keeps creation on the client. CheckRules runs at once, so a new entry with no
        /// display text starts out invalid.
        /// </summary>
        [RunLocal]
        public static PreDefindText NewObject()
        {
            var item = new PreDefindText(true);
            item.CreateUniqueId();
            item.CheckRules();

            return item;
        }

        /// <summary>
        /// Called once per reader row by PreDefindTextList.Fetch; the reader must already be
        /// positioned on the row to load.
        /// </summary>
        internal static PreDefindText GetObject(SafeDataReader dr)
        {
            return new PreDefindText(dr, true);
        }

        #endregion
    }
}
