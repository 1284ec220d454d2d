/*
 * One named setting for a customer defined field on indent position states. It holds a title, a
 * description, an input kind from SettingsTypeEnum and free text for extra settings. It is built
 * from one reader row through GetItem and Child_Fetch, and written back by Child_Update, which
 * updates the existing row whose Name matches. DialogName gives the caption to show, and the
 * business rules cap each text at the sizes the update command declares.
 */
using System;
using System.Data;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Translation;
using DevartSQLType = Devart.Data.SqlServer.SqlType;

namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement
{
    [Serializable]
    public class IndentPositionStateCustomerDefinedFieldSettingItem : DisposableBusinessBase<IndentPositionStateCustomerDefinedFieldSettingItem>
    {

        /// <summary>
        /// Name is the key in the UPDATE's WHERE clause, so changing it before saving targets
        /// another row, or none.
        /// </summary>
        internal static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);
        public string Name 
        {
            get { return GetProperty(NameProperty); } 
            set { SetProperty(NameProperty, value); }
        }

        internal static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }

        internal static readonly PropertyInfo<string> TitleProperty = RegisterProperty<string>(p => p.Title);
        public string Title 
        {
            get { return GetProperty(TitleProperty); } 
            set { SetProperty(TitleProperty, value); }
        }

        /// <summary>
        /// Stored in the database as the member name text, which Child_Fetch parses back by name.
        /// </summary>
        public enum SettingsTypeEnum
        {
            TextBox,
            CheckBox,
            DateTimeEdit,
            ComboBox
        }

        internal static readonly PropertyInfo<SettingsTypeEnum> SettingsTypeProperty = RegisterProperty<SettingsTypeEnum>(p => p.SettingsType);
        public SettingsTypeEnum SettingsType 
        {
            get { return GetProperty(SettingsTypeProperty); } 
            set { SetProperty(SettingsTypeProperty, value); }
        }

        internal static readonly PropertyInfo<string> AdditionalSettingsProperty = RegisterProperty<string>(p => p.AdditionalSettings);
        public string AdditionalSettings 
        {
            get { return GetProperty(AdditionalSettingsProperty); } 
            set { SetProperty(AdditionalSettingsProperty, value); }
        }

        /// <summary>
        /// Uses Title when it has text, otherwise the translation of Name. For example, an empty
        /// Title with Name "Color" returns the translated "Color" string.
        /// </summary>
        public string DialogName
        {
            get
            {
                if (string.IsNullOrEmpty(Title))
                    return TranslatorClass.GetLanguageString(Name);
                else
                    return Title;
            }
        }

        /// <summary>
        /// The limits match the VarChar sizes of the update parameters: 64 for Name and Title, 512
        /// for Description and AdditionalSettings.
        /// </summary>
        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new POMaxLength(NameProperty, 64));
            BusinessRules.AddRule(new POMaxLength(TitleProperty, 64));
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 512));
            BusinessRules.AddRule(new POMaxLength(AdditionalSettingsProperty, 512));
        }

        #region Database methods
        /// <summary>
        /// Runs when the collection saves its children. It updates only an existing row; if no row
        /// has this Name, nothing changes and no error is raised.
        /// </summary>
        protected void Child_Update()
        {
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;

                    cmd.CommandText = @"
UPDATE [IndentPositionStateCustomerDefinedFieldSettings]
   SET [Title] = @Title
      ,[Description] = @Description
      ,[SettingsType] = @SettingsType
      ,[AdditionalSettings] = @AdditionalSettings
 WHERE
    [IndentPositionStateCustomerDefinedFieldSettings].[Name] = @Name";

                    // ReadProperty reads the values without authorization checks.
                    cmd.Parameters.Add("Name",DevartSQLType.VarChar,64).Value = ReadProperty(NameProperty);
                    cmd.Parameters.Add("Title",DevartSQLType.VarChar,64).Value = ReadProperty(TitleProperty);
                    cmd.Parameters.Add("Description",DevartSQLType.VarChar,512).Value = ReadProperty(DescriptionProperty);
                    cmd.Parameters.Add("SettingsType",DevartSQLType.VarChar,64).Value = ReadProperty(SettingsTypeProperty);
                    cmd.Parameters.Add("AdditionalSettings",DevartSQLType.VarChar,512).Value = ReadProperty(AdditionalSettingsProperty);

                    cmd.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Columns are read by position, so they follow the collection's SELECT order. LoadProperty
        /// sets the values without running rules or marking the item changed.
        /// </summary>
        public void Child_Fetch(SafeDataReader dr)
        {
            LoadProperty(NameProperty, dr.GetString(0));
            LoadProperty(TitleProperty, dr.GetString(1));
            LoadProperty(DescriptionProperty, dr.GetString(2));
            // Enum.Parse is case-sensitive here and throws ArgumentException when the text is not
            // a member name. For example, "CheckBox" loads, but "checkbox" or "Text" fails.
            LoadProperty(SettingsTypeProperty, (SettingsTypeEnum)Enum.Parse(typeof(SettingsTypeEnum), dr.GetString(3)));
            LoadProperty(AdditionalSettingsProperty, dr.GetString(4));

        }

        /// <summary>
        /// FetchChild creates the item as a child object and calls Child_Fetch with the reader.
        /// </summary>
        public static IndentPositionStateCustomerDefinedFieldSettingItem GetItem(SafeDataReader dr)
        {
            return DataPortal.FetchChild<IndentPositionStateCustomerDefinedFieldSettingItem>(dr);
        }
        #endregion
    }
}
