/*
 * Loads, creates, saves and deletes one text block header row in TextBlockTags along with its
 * per-language values, through the CSLA data portal. The static factories go through DataPortal,
 * which calls the matching DataPortal_ method for the criteria type. Fetch reads the header and
 * its translation rows in one batch with two result sets. Insert and Update write the header first
 * and then hand the same connection to the Translations collection, so each entry writes its own
 * row. The Timestamp row version, read on fetch or returned by insert and update, goes back with
 * the next update to detect a concurrent change.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Textbausteine
{
using PromotionalOffice.Common;
using PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using PromotionalOffice.Library.Models.PersonManagement;
    using System.ComponentModel;
    using System.Data;
    using Csla.Core;
    using Csla.Data;
    using Csla.Rules.CommonRules;
    using System;
    using Csla;

[Serializable]
public class TextBlockEdit : BusinessBase<TextBlockEdit>, ITextBoxTagDetail , ITextBlockTag
{
	public static readonly PropertyInfo<long> TextBlockIdProperty = RegisterProperty<long>(p => p.TextBlockId);

	public long TextBlockId
	{
		get { return GetProperty(TextBlockIdProperty); }
		set { SetProperty(TextBlockIdProperty, value); }
	}

	public static readonly PropertyInfo<string> TextBlockTagProperty = RegisterProperty<string>(p => p.TextBlockTag);

	public string TextBlockTag
	{
		get { return GetProperty(TextBlockTagProperty); }
		set { SetProperty(TextBlockTagProperty, value); }
	}

	public static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);

	public string Description
	{
		get { return GetProperty(DescriptionProperty); }
		set { SetProperty(DescriptionProperty, value); }
	}

	/// <summary>
	/// Row version of the header row; private because only the data access methods below read and
	/// set it.
	/// </summary>
	public static readonly PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);

	private byte[] Timestamp
	{
		get { return GetProperty(TimestampProperty); }
		set { SetProperty(TimestampProperty, value); }
	}

    public static readonly PropertyInfo<TextBlockLanguageCollection> TranslationsProperty = RegisterProperty(p => p.Translations, RelationshipTypes.PrivateField);

    /// <summary>
    /// There is no setter: the collection is placed with LoadProperty in Create and Fetch, and
    /// entries are added through AddTranslation or the collection itself.
    /// </summary>
    public TextBlockLanguageCollection Translations
	{
		get
		{
            return GetProperty(TranslationsProperty);
		}
	}

    #region Constructors

    /// <summary>
    /// Tag and description must both be filled for the block to be valid; each translation entry
    /// carries its own rules.
    /// </summary>
    protected override void AddBusinessRules()
    {
        base.AddBusinessRules();
        BusinessRules.AddRule(new Required(TextBlockTagProperty));
        BusinessRules.AddRule(new Required(DescriptionProperty));
    }

    /// <summary>
    /// Private, so callers get instances through the static factories, which go through the data
    /// portal.
    /// </summary>
    TextBlockEdit()
    {

    }

    #endregion
    #region DataAccess
    /// <summary>
    /// create
    /// </summary>
    protected override void DataPortal_Create()
    {
        // BypassPropertyChecks lets the properties be set without running authorization or rule
        // checks while the object is being built.
        using (BypassPropertyChecks)
        {
            // A new block starts with a fresh collection holding one entry for the default
            // language's two-letter ISO code, so there is one translation row to fill.
            LoadProperty(TranslationsProperty, TextBlockLanguageCollection.CreateNew());
            AddTranslation((Language)Language.DefaultLanguage.Culture.TwoLetterISOLanguageName, "");
            Timestamp = new Byte[8];
        }
        // The base call runs the business rules, so a new block is invalid until tag and
        // description are set.
        base.DataPortal_Create();
    }
    /// <summary>
    /// fetch
    /// </summary>
    /// <param name="criteria"></param>
    private void DataPortal_Fetch(FetchTextBlockEditCriteria criteria)
    {
        using (BypassPropertyChecks)
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // One batch returns two result sets: the header row first, then every
                    // translation row with the same id.
                    cmd.CommandText =
                        "SELECT [TextBlockId], [TextBlockTag], [Description], [Timestamp] from TextBlockTags where TextBlockId = @TextBlockId;\r\n" +
                        "  SELECT [TextBlockTags_LanguageId], [Language], [Value] from TextBlockTags_Language WHERE TextBlockId = @TextBlockId";

                    cmd.Parameters.Add("@TextBlockId", SqlType.BigInt).Value = criteria.TextBlockId;
                    using (var dataReader = cmd.ExecuteSafeReader())
                    {
                        // Read is called once, so the row for the id is expected to exist;
                        // GetBytes copies the 8-byte row version into a buffer owned by this
                        // object.
                        dataReader.Read();
                        TextBlockId = dataReader.GetInt64(0);
                        TextBlockTag = dataReader.GetString(1);
                        Description = dataReader.GetString(2);
                        Timestamp = new byte[8];
                        dataReader.GetBytes(3, 0, Timestamp, 0, 8);

                        // NextResult moves the reader to the translation rows, which the
                        // collection then reads to the end.
                        dataReader.NextResult();
                        LoadProperty(TranslationsProperty, TextBlockLanguageCollection.Load(dataReader));
                    }
                }
            }
        }
    }
	/// <summary>
    /// insert
    /// </summary>
	protected override void DataPortal_Insert()
	{
		using (BypassPropertyChecks)
		{
		    using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // The insert, the identity lookup and the row-version read run as one batch;
                    // SCOPE_IDENTITY gives the id made by this insert, and both values come back
                    // as output parameters.
                    cmd.CommandText =
                                        "INSERT INTO TextBlockTags (TextBlockTag, Description) values(@TextBlockTag, @Description)\r\n" +
                                        "SET @TextBlockTagId = SCOPE_IDENTITY();\r\n" +
                                        "SELECT @Timestamp=TIMESTAMP from TextBlockTags WHERE TextBlockId=@TextBlockTagId;";

                    cmd.Parameters.Add("@TextBlockTag", SqlType.NVarChar, 50).Value = TextBlockTag;
                    cmd.Parameters.Add("@Description", SqlType.NVarChar, 255).Value = Description;

                    var idParam = cmd.Parameters.Add("@TextBlockTagId", SqlType.BigInt);
                    idParam.Direction = ParameterDirection.Output;
                    var timestampParam = cmd.Parameters.Add("@Timestamp", SqlType.Timestamp);
                    timestampParam.Direction = ParameterDirection.Output;

                    cmd.ExecuteNonQuery();
                    // The new id must be stored before the children are saved, because each
                    // entry's Child_Insert takes TextBlockId from this object as its parent key.
                    TextBlockId = (long)idParam.Value;
                    Timestamp = (byte[])timestampParam.Value;
                }
                // UpdateChildren passes this object and the open connection to the Translations
                // collection, which inserts, updates or deletes each entry according to its state.
                FieldManager.UpdateChildren(this, ctx.Connection);
			}
		}
	}

    /// <summary>
	/// delete
	/// </summary>
	/// <param name="criteria"></param>
	private void DataPortal_Delete(DeleteTextBlockCriteria criteria)
    {
	    using (BypassPropertyChecks)
	    {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandText =
                        "DELETE FROM TextBlockTags WHERE TextBlockId=@TextBlockId";

                    // This statement removes only the header row.
                    cmd.Parameters.Add("@TextBlockId", SqlType.BigInt).Value = criteria.TextBlockId;
                    cmd.ExecuteNonQuery();
                }
            }
	    }
    }

    /// <summary>
	/// update
	/// </summary>
	protected override void DataPortal_Update()
	{
		using (BypassPropertyChecks)
		{
			using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // If another save changed the row, the WHERE matches nothing; the zero row
                    // count is refused below, so the local row version is kept and no children
                    // are written.
                    cmd.CommandText =
                                        "UPDATE TextBlockTags SET TextBlockTag=@TextBlockTag, Description=@Description WHERE TextBlockId=@TextBlockTagId AND Timestamp=@OldTimestamp\r\n" +
                                        "SELECT @NewTimestamp=Timestamp FROM TextBlockTags WHERE TextBlockId=@TextBlockTagId";

                    cmd.Parameters.Add("@TextBlockTag", SqlType.NVarChar, 50).Value = TextBlockTag;
                    cmd.Parameters.Add("@Description", SqlType.NVarChar, 255).Value = Description;

                    cmd.Parameters.Add("@TextBlockTagId", SqlType.BigInt).Value = TextBlockId;
                    cmd.Parameters.Add("@OldTimestamp", SqlType.Timestamp).Value = Timestamp;
                    var paramTimestamp = cmd.Parameters.Add("@NewTimestamp", SqlType.Timestamp);
                    paramTimestamp.Direction = ParameterDirection.Output;
                    if (cmd.ExecuteNonQuery() == 0)
                        throw new DBConcurrencyException("The text block has been changed since it was loaded.");
                    // The row version stored after a successful update replaces the local one, so
                    // the next save compares against it.
                    Timestamp = (byte[])paramTimestamp.Value;
                }
                // Child updates run after the header update, only when the header row matched.
                FieldManager.UpdateChildren(this, ctx.Connection);
			}
		}
	}
    /// <summary>
    /// self delete
    /// </summary>
    protected override void DataPortal_DeleteSelf()
    {
        // Saving an object marked for deletion reaches here; it deletes by the current id through
        // the same path as the static Delete.
        DataPortal_Delete(new DeleteTextBlockCriteria(TextBlockId));
    }
    #endregion

    #region Static

    public static void Delete(TextBlockEdit textBlockEdit)
    {
        Guard.IsNotNull(textBlockEdit, "textBlockEdit");
        // Deletion goes by id only, so the passed object's own state is not consulted.
        Delete(textBlockEdit.TextBlockId);
    }

    public static void Delete(long textBlockEditId)
    {
        // DataPortal.Delete routes the criteria to DataPortal_Delete without fetching the object
        // first.
        DataPortal.Delete<TextBlockEdit>(new DeleteTextBlockCriteria(textBlockEditId));
    }

    public static TextBlockEdit Load(long textBlockId)
    {
        return DataPortal.Fetch<TextBlockEdit>(new FetchTextBlockEditCriteria(textBlockId));
    }

    /// <summary>
    /// factory
    /// </summary>
    /// <returns></returns>
	public static TextBlockEdit CreateNew()
	{
		return DataPortal.Create<TextBlockEdit>();
	}

    /// <summary>
    /// Translation needs to be added like this, otherwise there will be problems with UI-Binding
    /// </summary>
    /// <param name="language"></param>
    /// <param name="translation"></param>
    public TextBlockEditLanguage AddTranslation(Language language, string translation)
    {
        // The entry is created as a child, filled, then added, so the collection becomes its
        // parent and it is saved with this block.
        var translationObject = TextBlockEditLanguage.CreateNew();
        translationObject.Language = language;
        translationObject.Value = translation;
        Translations.Add(translationObject);
        return translationObject;
    }

    public static void Load(long textBlockId, System.EventHandler<DataPortalResult<TextBlockEdit>> paymentModeEditLoaded)
    {
        // Asynchronous form of Load: BeginFetch returns at once, and the handler receives the
        // loaded object or the error in its DataPortalResult.
        DataPortal.BeginFetch<TextBlockEdit>(new FetchTextBlockEditCriteria(textBlockId), paymentModeEditLoaded);
    }

    #endregion

    #region Criteria

    /// <summary>
    /// Read-only holder for the id to delete; its type is what routes DataPortal.Delete to
    /// DataPortal_Delete.
    /// </summary>
    [Serializable]
    private class DeleteTextBlockCriteria
    {
        private readonly long _textBlockId;

        private DeleteTextBlockCriteria()
        {

        }

        public long TextBlockId { get { return _textBlockId; } }

        public DeleteTextBlockCriteria(long textBlockId)
        {
            _textBlockId = textBlockId;
        }
    }

    /// <summary>
    /// Same shape as the delete criteria; its distinct type routes DataPortal.Fetch to
    /// DataPortal_Fetch.
    /// </summary>
    [Serializable]
    private class FetchTextBlockEditCriteria
    {
        private readonly long _textBlockId;

        private FetchTextBlockEditCriteria()
        {

        }

        public FetchTextBlockEditCriteria(long textBlockId)
        {
            _textBlockId = textBlockId;
        }

        public long TextBlockId { get { return _textBlockId; } }

    }
    #endregion
}

}
