/*
 * Represents one row of the text block tag table as a child business object. DataPortal_Create
 * gives a new object a temporary negative id and checks the Required rule on the tag. The reader
 * constructor loads a stored row and marks it as existing. Update and Delete write through an open
 * connection the caller supplies. Update inserts or updates depending on IsNew and does nothing
 * when the object is unchanged.
 */
using System;

using Csla;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.Textbausteine
{
    [Serializable]
    public class TextBaustein : DisposableBusinessBase<TextBaustein>
    {
        private int textBlockId;

        public string TextblockTag
        {
            get { return GetProperty(TextblockTagProperty); }
            set { SetProperty(TextblockTagProperty, value); }
        }


        /// <summary>
        /// Register Busines Rules
        /// </summary>
        protected override void AddBusinessRules()
        {
            // An empty or missing tag breaks this rule, so an object created with the default
            // empty tag stays invalid until a tag is set.
            BusinessRules.AddRule(new Required(TextblockTagProperty) { Priority = 0 });
        }


        /// <summary>
        /// Starts with id -1 and an empty tag. DataPortal_Create or the reader constructor then
        /// replaces these values.
        /// </summary>
        internal TextBaustein()
        {
            // Use factory methods and do not use direct creation.
            textBlockId = -1;
            TextblockTag=string.Empty;
            // show the framework that this is a child object
            MarkAsChild();
        }

        internal TextBaustein(SafeDataReader reader)
            : this()
        {
            // load from database
            textBlockId = reader.GetInt32("TextBlockId");
            TextblockTag = reader.GetString("TextBlockTag");
            // Loaded rows are marked old, so Update treats them as existing and skips them unless
            // they are edited.
            MarkOld();
        }

        #region Properties

        /// <summary>
        /// Maps to database identity column
        /// </summary>
        public int TextBlockId
        {
            get { return textBlockId; }
            set { textBlockId = value; }
        }

        #endregion

        #region Key & ToString()

        protected override object GetIdValue()
        {
            return textBlockId;
        }

        #endregion
        /// <summary>
        /// Shared by all instances. The interlocked decrement hands out -1, -2, -3 and so on, with
        /// no value handed out twice even when threads run at the same time.
        /// </summary>
        private static int lastId = 0;
        private static int GetUniqueId()
        {
            return System.Threading.Interlocked.Decrement(ref lastId);
        }
        protected override void DataPortal_Create()
        {
            textBlockId = GetUniqueId();
            BusinessRules.CheckRules();
        }

        public void Update(SqlConnection connection)
        {
            // if we're not dirty then don't update the database
            if (!IsDirty) return;

            // if we're new then add; otherwise update
            if (IsNew)
            {
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = @"INSERT INTO [TextBlockTags]([TextBlockTag])VALUES(@TextBlockTag)";
                    cmd.CommandType = System.Data.CommandType.Text;

                    // Only @TextBlockTag is added here, matching the statement; the language
                    // columns keep their database defaults.
                    this.AddParameter(cmd);
                    // The object stays new unless exactly one row was inserted, so the next Update
                    // tries the insert again.
                    if (cmd.ExecuteNonQuery() == 1)
                    {
                        MarkOld();
                    }
                }
            }
            else
            {
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = @"UPDATE [TextBlockTags]
                                            SET [TextBlockTag] = @TextBlockTag
                                          WHERE TextBlockId = @TextBlockId ";
                    cmd.CommandType = System.Data.CommandType.Text;
                    this.AddParameter(cmd);
                    // The row to change is chosen by the id held in textBlockId.
                    cmd.Parameters.AddWithValue("@TextBlockId", textBlockId);
                    if (cmd.ExecuteNonQuery() == 1)
                    {
                        this.MarkOld();
                    }
                }
            }
        }

        private void AddParameter(SqlCommand cm)
        {
            cm.Parameters.AddWithValue("@TextBlockTag", TextblockTag);
        }

        /// <summary>
        /// Deletes the row by id and leaves the object's new or dirty flags unchanged.
        /// </summary>
        public void Delete(SqlConnection con)
        {
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = "DELETE FROM TextBlockTags WHERE TextBlockId = @TextBlockId";
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Parameters.AddWithValue("@TextBlockId", textBlockId);
                cmd.ExecuteNonQuery();
            }
        }

        public static TextBaustein CreateTextBaustein()
        {
            return DataPortal.Create<TextBaustein>();
        }
        /// <summary>
        /// Registered property metadata that backs TextblockTag through GetProperty and
        /// SetProperty.
        /// </summary>
        private static readonly PropertyInfo<string> TextblockTagProperty = RegisterProperty<string>(p => p.TextblockTag);

    }


}
