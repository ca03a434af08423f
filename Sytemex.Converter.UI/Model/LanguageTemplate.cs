/*
 * Describes one selectable interface language by display name, native name, ISO code and culture,
 * plus first and last flags that callers set. Identity rests on the ISO code alone, so two
 * templates with the same code compare equal even if their names differ.
 */
using System;

namespace Sytemex.Converter.UI.Model
{
   public class LanguageTemplate
    {
       public bool IsFirst { get; set; }
       public bool IsLast { get; set; }
      public string Name { get; set; }
      public string NativeName { get; set; }
      public string ISOCode { get; set; }
      public string Culture { get; set; }
      public string ImagePath
      {
          get
          {
              // Builds a relative flag image path from the code. For example, de gives
              // ../Resources/Images/language/de.png.
              return "../Resources/Images/language/" + ISOCode + ".png";
          }
      }

      public override bool Equals(object obj)
      {
          LanguageTemplate other = obj as LanguageTemplate;
          if (other == null)
              return false;
          // String equality here is ordinal and case-sensitive, and two null codes count as equal.
          return (this.ISOCode == other.ISOCode);

      }

      public LanguageTemplate(string name, string nativename, string isocode, string culture)
      {
          Name = name;
          NativeName = nativename;
          ISOCode = isocode;
          Culture = culture;
      }

      /// <summary>
      /// The hash comes from ISOCode, as Equals does.
      /// </summary>
      public override int GetHashCode()
      {
          return ISOCode == null ? 0 : ISOCode.GetHashCode();
      }
    }
}
