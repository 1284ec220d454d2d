/*
 * Lists the countries the code can name, each with a fixed stored integer; Empty is zero, which is
 * also the default value of the type.
 */
namespace Beldelin.PromotionalOffice.Common
{
  public enum Country
  {
    Empty = 0,
    Germany = 1,
    Netherland = 2,
    Belgium = 3,
    France = 4,
    UnitedKingdom = 5,
    UnitedStates = 6,
    Switzerland = 7,
    RepublicChina = 37,
    Denmark = 45,
    Italy = 85,
    Ireland = 77,
    Latvia = 106,
    Luxembourg = 107,
    Austria = 144,
    Poland = 153,
    Romania = 157,
    Slovenia = 166,
    Spain = 169,
    CzechRepublic = 187,
    Turkey = 189,
    Sweden = 206
  }
}
