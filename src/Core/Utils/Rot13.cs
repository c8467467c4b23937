namespace IXVEVO.PdsmqOldManaged.Core.Utils
{
  using System.Text;
  using IXVEVO.PdsmqOldManaged.Common;

  /// <summary>
  /// Utilities for converting text to/from Rot13. 
  /// See <see cref="http://www.rot13.com/"/>.
  /// </summary>
  public static class Rot13
  {
    /// <summary>
    /// Converts supplied value to Rot13 or returns <see cref="string.Empty"/> if unable to do so.
    /// Note: this is its own inverse.
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static string ToRot13(string input)
    {
      ThrowIf.ParamNull(input, nameof(input));
      var sb = new StringBuilder(input.Length);

      foreach (var c in input)
      {
        char transposedChar;

        if (c >= 'a' && c <= 'z')
        {
          // Letters past 'm' move back 13 and the rest forward 13, keeping the result in 'a'..'z';
          // for example 'n' (110) becomes 'a' (97), and 'a' becomes 'n'.
          transposedChar = (char)(c > 'm' ? c - 13 : c + 13);
        }
        else if (c >= 'A' && c <= 'Z')
        {
          transposedChar = (char)(c > 'M' ? c - 13 : c + 13);
        }
        else
        {
          // Digits, punctuation and non-ASCII letters pass through unchanged, which is why
          // applying the conversion twice restores the input.
          transposedChar = c;
        }

        sb.Append(transposedChar);
      }

      return sb.ToString();
    }
  }
}
