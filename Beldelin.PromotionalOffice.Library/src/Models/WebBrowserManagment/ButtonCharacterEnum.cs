/*
 * Roles that a web page element can play, such as login fields and search controls. Nothing is
 * value 0.
 */
namespace Beldelin.PromotionalOffice.Library.Models.WebBrowserManagment
{
    public enum ButtonCharacterEnum
    {
        Nothing,
        UserLogin,
        UserPw,
        UserNumber,
        LoginButton,
        SearchField,
        SearchButton
    }
}
