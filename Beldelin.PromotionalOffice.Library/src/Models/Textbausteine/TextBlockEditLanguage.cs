/*
 * Holds one language's value for a text block and writes it as a row of TextBlockTags_Language. It
 * is a child object: it is created or fetched through the child data portal, kept in
 * TextBlockLanguageCollection, and saved when the owning TextBlockEdit calls UpdateChildren. That
 * call passes the block and its open connection to Child_Insert, Child_Update or Child_DeleteSelf.
 * Validation requires a language and a value, and flags an entry whose language already appears
 * earlier in the same collection.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Textbausteine
{
using PromotionalOffice.Common;
using PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
    using System;
    using System.Collections.Generic;
using System.Data;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules.CommonRules;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using PromotionalOffice.Module.Translator;
using Csla.Rules;

[Serializable]
public class TextBlockEditLanguage : BusinessBase<TextBlockEditLanguage>
{
	public static readonly PropertyInfo<long> TextBlockTagsLanguageIdProperty = RegisterProperty<long>(p => p.TextBlockTagsLanguageId);

    /// <summary>
    /// this id is being used in the translated data
    /// </summary>
	public long TextBlockTagsLanguageId
	{
		get{ return GetProperty(TextBlockTagsLanguageIdProperty);}
		private set{ SetProperty(TextBlockTagsLanguageIdProperty, value);}
    }

	public static readonly PropertyInfo<Language> LanguageProperty = RegisterProperty<Language>(p => p.Language);

	public Language Language
	{
		get{ return GetProperty(LanguageProperty);}
		set{ SetProperty(LanguageProperty, value);}
	}

	public static readonly PropertyInfo<string> ValueProperty = RegisterProperty<string>(p => p.Value);

	public string Value
	{
		get{ return GetProperty(ValueProperty);}
		set{ SetProperty(ValueProperty, value);}
	}

    #region Constructors

    TextBlockEditLanguage()
    {

    }

    #endregion
    #region Validation

    protected override void AddBusinessRules()
    {
        BusinessRules.AddRule(new LanguageRequiredRule(LanguageProperty) { Priority = 1});
        BusinessRules.AddRule(new Required(ValueProperty) { Priority = 1 });
        BusinessRules.AddRule(new CheckSingleLanguageRule(LanguageProperty) { Priority = 1 });
        base.AddBusinessRules();
    }

    /// <summary>
    /// Flags this entry when the collection's first entry with the same language is a different
    /// object. With entries A and B both set to the same language, GetItem returns A, so B gets the
    /// error and A does not. An entry whose parent is not a TextBlockLanguageCollection is not
    /// checked.
    /// </summary>
    private class CheckSingleLanguageRule : BusinessRule
    {
        public CheckSingleLanguageRule(IPropertyInfo primaryProperty) : base(primaryProperty)
        {
            InputProperties = new List<IPropertyInfo>(){primaryProperty};
        }

        protected override void Execute(RuleContext context)
        {
            var ownerContext = context.Target as IParent;
            if (ownerContext == null)
            {
                context.AddErrorResult(PrimaryProperty, "context.Target is not IParent");
                return;
            }

            var parent = ownerContext.Parent as TextBlockLanguageCollection;
            if (parent != null)
            {
                // The language is read from the target by the registered property's name rather
                // than through a typed property.
                var language = (Language)Utilities.CallByName(context.Target, PrimaryProperty.Name, CallType.Get);
                if (parent.GetItem(language) != context.Target)
                {
                    // The message text comes from the translator service under the key
                    // DuplicateLanguage.
                    var errorMsg = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateLanguage");
                    context.AddErrorResult(PrimaryProperty, errorMsg);
                }
            }
        }
    }
    #endregion

    #region DataAccess

    private void Child_Fetch(SafeDataReader reader)
    {
        using (BypassPropertyChecks)
        {
            // Columns follow the second SELECT in TextBlockEdit's fetch: id, language code, value;
            // the stored code string is turned into a Language by cast.
            TextBlockTagsLanguageId = reader.GetInt64(0);
            Language = (Language)reader.GetString(1);
            Value = reader.GetString(2);
        }
    }

	private void Child_Insert(TextBlockEdit textBlock, SqlConnection connection)
	{
		using (BypassPropertyChecks)
		{
			using (var command = connection.CreateCommand())
			{
                // The parent header must already be inserted, since TextBlockId is taken from the
                // passed block; the generated id is read back so later updates and deletes can
                // address this row.
                command.CommandText =
                                        "INSERT INTO TextBlockTags_Language ([TextBlockId], [Language], [Value]) values(@TextBlockId, @Language, @Value)\r\n" +
                                        "SET @TextBlockTags_LanguageId = SCOPE_IDENTITY();";

			    command.Parameters.Add("@TextBlockId", SqlType.BigInt).Value = textBlock.TextBlockId;
			    command.Parameters.Add("@Language", SqlType.NVarChar, 15).Value = Language;
			    command.Parameters.Add("@Value", SqlType.NVarChar, int.MaxValue).Value = Value;
				var paramId = command.Parameters.Add("@TextBlockTags_LanguageId", SqlType.BigInt);
				paramId.Direction = ParameterDirection.Output;

				command.ExecuteNonQuery();
				TextBlockTagsLanguageId = (long)paramId.Value;
			}
		}
	}

	private void Child_Update(TextBlockEdit textBlock, SqlConnection connection)
	{
		using (BypassPropertyChecks)
		{
			using (var command = connection.CreateCommand())
			{
                // Each row is addressed by its own id alone.
                command.CommandText =
                                        "UPDATE TextBlockTags_Language SET Language=@Language, Value=@Value WHERE TextBlockTags_LanguageId=@TextBlockTagLanguageId";

                command.Parameters.Add("@Language", SqlType.NVarChar, 15).Value = Language;
                command.Parameters.Add("@Value", SqlType.NVarChar, int.MaxValue).Value = Value;
				command.Parameters.Add("@TextBlockTagLanguageId", SqlType.BigInt).Value = TextBlockTagsLanguageId;
				command.ExecuteNonQuery();
			}
		}
    }

	private void Child_DeleteSelf(TextBlockEdit textBlock, SqlConnection connection)
	{
		using (var command = connection.CreateCommand())
		{
			// Deletes only this entry's row, by the id set on fetch or insert.
			command.CommandText = "DELETE FROM TextBlockTags_Language WHERE TextBlockTags_LanguageId=@TextBlockTagLanguageId";
			command.Parameters.Add("@TextBlockTagLanguageId", SqlType.BigInt).Value = TextBlockTagsLanguageId;
			command.ExecuteNonQuery();
		}
	}
    #endregion

    internal static TextBlockEditLanguage Load(SafeDataReader dataReader)
    {
        // Called by the collection once per row, while the reader is positioned on that row.
        return DataPortal.FetchChild<TextBlockEditLanguage>(dataReader);
    }

    public static TextBlockEditLanguage CreateNew()
    {
        return DataPortal.CreateChild<TextBlockEditLanguage>();
    }
}

}
