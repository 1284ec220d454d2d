/*
 * Parses text as a Guid without letting a format error escape. Null or empty text, or text that
 * fails with FormatException, returns false with Guid.Empty; parsed text returns true.
 */
using System;

namespace Beldelin.PromotionalOffice.Common
{
  public static class StringExtensions
  {
    public static bool TryStrToGuid(this string s, out Guid value)
    {
      if (string.IsNullOrEmpty(s))
      {
        value = Guid.Empty;
        return false;
      }

      try
      {
        value = new Guid(s);
        return true;
      }
      catch (FormatException)
      {
        // The format of s is invalid. 
        value = Guid.Empty;
        return false;
      }
    }
  }
}
