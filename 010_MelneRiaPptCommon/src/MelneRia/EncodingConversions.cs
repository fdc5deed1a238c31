namespace MelneRia {
    using System.Text;

    /// <summary>
    /// Performs encoding conversions commonly performed when loading xml
    /// </summary>
    /// <remarks>XML files should really be utf-8 encoded. Unfortunately, a lot
    /// of otl3 shipped files are in ANSI, so this is kind of a back-up solution</remarks>
    public class EncodingConversions {
        ///<summary>
        /// Performs literal conversion of characters from Unicode to ASCII. Any pure Ascii char will stay like that, other 
        /// characters (Unicode) will be converted to plain charachters 
        ///</summary>
        ///<param name="unicodeString"></param>
        ///<returns></returns>
        public static string ConvertStringFromUnicodeToAscii(string unicodeString)
        {
            // Convert the string into a byte array. 
            Encoding ascii = Encoding.ASCII;
            Encoding unicode = Encoding.Unicode;
            // Encoding.Unicode is UTF-16 little-endian, two bytes per char; a null input throws
            // here.
            byte[] unicodeBytes = unicode.GetBytes(unicodeString);

            // Perform the conversion from one encoding to the other. 
            byte[] asciiBytes = Encoding.Convert(unicode, ascii, unicodeBytes);

            // Convert the new byte[] into a char[] and then into a string.
            // This is a slightly different approach to converting to illustrate 
            // the use of GetCharCount/GetChars.
            char[] asciiChars = new char[ascii.GetCharCount(asciiBytes, 0, asciiBytes.Length)];
            // The default fallback of Encoding.ASCII turns every char above 127 into '?', so
            // "café" comes back as "caf?"; each such BMP char becomes exactly one '?'.
            ascii.GetChars(asciiBytes, 0, asciiBytes.Length, asciiChars, 0);
            return new string(asciiChars);
        }
    }
}
