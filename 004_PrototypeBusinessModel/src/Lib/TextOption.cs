#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
#endregion

namespace Prototype.Business.Model.Lib
{
    /// <summary>
    /// To list all basic options for manipulating texts
    /// </summary>
    public class TextOption
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TextOption()
        {

        }

        /// <summary>
        /// Parses a string like item1,item2,item3 into an array list of string
        /// </summary>
        /// <param name="completeText">Input string such as item1,item2,item3</param>
        /// <param name="seperatorChar">Delimieter Character</param>
        /// <param name="filterUniqueList">Ignores if same string comes twice</param>
        /// <returns>List of parsed string values</returns>
        public static List<string> ParseStringComponentsFromDelimeter(string completeText, string seperatorChar, bool filterUniqueList)
        {
            // Items are returned in input order; with filterUniqueList the first spelling of a
            // value is kept and later copies that differ only in case are dropped.
            List<string> listRes = new List<string>();

            // Throws on a null completeText or seperatorChar; every character of seperatorChar is
            // its own delimiter, so ",;" splits on either one.
            completeText = completeText.Trim();

            Dictionary<string, string> htUnique = new Dictionary<string, string>();

            string[] splitStrings = completeText.Split(seperatorChar.ToCharArray());

            for (int count = 0; count < splitStrings.Length; count++)
            {
                string inputString = splitStrings[count];

                inputString = inputString.Trim();

                // Blank pieces such as those from "a,,b" or a trailing comma are skipped, so "a,
                // ,b," gives ["a","b"] and empty input gives an empty list.
                if (inputString.Trim().Length == 0)
                {
                    continue;
                }

                // Lowercasing uses the current culture, so whether two spellings count as
                // duplicates can depend on the thread culture.
                string lowerString = inputString.ToLower();

                if (filterUniqueList == true)
                {
                    bool htContainsKey = htUnique.ContainsKey(lowerString);

                    if (htContainsKey == false)
                    {
                        listRes.Add(inputString);
                        // The value is unused; the dictionary only records which lowercased keys
                        // have been seen.
                        htUnique.Add(lowerString, string.Empty);
                    }
                }
                else
                {
                    listRes.Add(inputString);
                }
            }

            return listRes;
        }

        /// <summary>
        /// Tests if the two given input strings are equivalent
        /// </summary>
        /// <param name="string1">Text1</param>
        /// <param name="string2">Text2</param>
        /// <returns>True if two string values are same</returns>
        public static bool TextEquals(string string1, string string2)
        {
            // Null counts as empty and surrounding spaces are ignored, so null, "" and "  " are
            // all equal to each other.
            string1 = string1 ?? string.Empty;
            string2 = string2 ?? string.Empty;

            string2 = string2.Trim();
            string1 = string1.Trim();

            // Comparison ignores case and uses the current culture.
            bool retVal = string.Compare(string1, string2, true) == 0;

            return retVal;
        }

        /// <summary>
        /// Text equal with case sensitive search
        /// </summary>
        /// <param name="string1">Text1</param>
        /// <param name="string2">Text2</param>
        /// <returns>True if two input strings are equal</returns>
        public static bool TextEqualsWithCase(string string1, string string2)
        {
            string1 = string1 ?? string.Empty;
            string2 = string2 ?? string.Empty;

            string2 = string2.Trim();
            string1 = string1.Trim();

            // Same as TextEquals except that case must match.
            bool retVal = string.Compare(string1, string2, false) == 0;

            return retVal;
        }

        /// <summary>
        /// gets a 34 bit guid
        ///</summary>
        ///<returns></returns>
        public static string Get34BitGUID()
        {
            // The default "D" format is 36 characters with four dashes; removing them leaves 32
            // hex digits, and the "$" prefix makes 33 characters.
            string guidText = Guid.NewGuid().ToString();

            guidText = guidText.Trim();

            guidText = guidText.Replace(newValue: string.Empty, oldValue: "-");

            guidText = "$" + guidText;

            return guidText;
        }

        /// <summary>
        /// Checks if the input string is NULL or length is zero or only whitespaces
        /// </summary>
        /// <param name="text">Input Text</param>
        /// <returns>returns true if input string is empty, or whitespaces or NULL</returns>
        public static bool IsEmpty(string text)
        {
            text = text ?? string.Empty;

            // Only characters that Trim removes count as blank, so a whitespace-only string is
            // empty.
            bool retVal = text.Trim().Length <= 0;

            return retVal;
        }

        // The text the data layer stores for a Yes/No flag, as GetStringFromBool writes it.
        public const string DB_Bool_Yes = "Y";
        public const string DB_Bool_No = "N";

        /// <summary>
        /// gets the Y or N representation of the boolean value
        /// </summary>
        /// <param name="boolValue">boolean value</param>
        /// <returns>returns 'Y' if true. 'N' otherwise</returns>
        public static string GetStringFromBool(bool boolValue)
        {
            string retVal;

            if (boolValue == true)
            {
                retVal = "Y";
            }
            else
            {
                retVal = "N";
            }

            return retVal;
        }

        /// <summary>
        /// gets 1 or 0 from the bool input
        /// </summary>
        /// <param name="boolValue">Input boolean value</param>
        /// <returns>returns 1 if true, otherwise returns 0</returns>
        public static int GetIntFromBool(bool boolValue)
        {
            int retVal;

            if (boolValue == true)
            {
                retVal = 1;
            }
            else
            {
                retVal = 0;
            }

            return retVal;
        }

        /// <summary>
        /// Get bool from input int value
        /// </summary>
        /// <param name="intBoolValue">int value</param>
        /// <returns>Converts 1 to true and any other integer to false</returns>
        public static bool GetBoolFromInt(int intBoolValue)
        {
            // Only exactly 1 maps to true; 2, -1 and 0 all give false.
            bool isTrue = (intBoolValue == 1);

            bool retVal;

            if (isTrue == true)
            {
                retVal = true;
            }
            else
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Converts a input string to bool
        /// </summary>
        /// <param name="stringBoolValue">Input string. Y or N</param>
        /// <returns>True is Y. False otherwise</returns>
        public static bool GetBoolFromString(string stringBoolValue)
        {
            stringBoolValue = stringBoolValue ?? string.Empty;

            // Accepts "Y" or "TRUE" in any case with surrounding spaces; "N", "yes", "1" and null
            // all give false.
            bool result = TextEquals(stringBoolValue, "Y") || TextEquals(stringBoolValue, "TRUE");

            bool retVal;

            if (result == true)
            {
                retVal = true;
            }
            else
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Parses a string value into Date. Input format 'dd-MM-yyyy HH:mm:ss'
        /// </summary>
        /// <param name="timeStampString">Input time string with dd-MM-yyyy HH:mm:ss format</param>
        /// <returns>Converted date time from string value</returns>
        public static DateTime? ParseTimeStampFromString(string timeStampString)
        {
            DateTime? retVal;

            retVal = null;

            try
            {
                // Null or blank input returns null instead of throwing.
                if (IsEmpty(timeStampString) == false)
                {
                    timeStampString = timeStampString.Trim();

                    // Positions are fixed: "25-12-2023 14:05:09" gives day 25, month 12, year
                    // 2023, hour 14, minute 05, second 09. The separators are never checked, and
                    // characters after position 19 are ignored.
                    string strDay = timeStampString.Substring(0, 2);
                    string strMonth = timeStampString.Substring(3, 2);
                    string strYear = timeStampString.Substring(6, 4);

                    string strHour = timeStampString.Substring(11, 2);
                    string strMinute = timeStampString.Substring(14, 2);
                    string strSecond = timeStampString.Substring(17, 2);

                    int intDay = int.Parse(strDay);
                    int intMonth = int.Parse(strMonth);
                    int intYear = int.Parse(strYear);

                    int intHr = int.Parse(strHour);
                    int intMin = int.Parse(strMinute);
                    int intSec = int.Parse(strSecond);

                    // A short string, non-digit fields or an out-of-range date such as 31-02 all
                    // end in the catch below.
                    retVal = new DateTime(intYear, intMonth, intDay, intHr, intMin, intSec);
                }
            }
            catch (Exception)
            {
                // The original exception is dropped and only this message remains; timeStampString
                // is non-empty here because blank input never throws.
                string errorText = "Input ('" + timeStampString.Trim() + "') is invalid !";
                throw new Exception(errorText);
            }

            return retVal;
        }

        /// <summary>
        /// Parses time string into local DateTime object. Input format 'dd-MM-yyyy HH:mm:ss'
        /// </summary>
        /// <param name="timeStampString">Input DateTime string</param>
        /// <returns>Local File Time</returns>
        public static DateTime? ParseTimeStampFromStringToLocalDS(string timeStampString)
        {
            var resultValue = default(DateTime?);

            try
            {
                if (IsEmpty(timeStampString) == false)
                {
                    timeStampString = timeStampString.Trim();

                    string strDay = timeStampString.Substring(0, 2);
                    string strMonth = timeStampString.Substring(3, 2);
                    string strYear = timeStampString.Substring(6, 4);

                    string strHour = timeStampString.Substring(11, 2);
                    string strMinute = timeStampString.Substring(14, 2);
                    string strSecond = timeStampString.Substring(17, 2);

                    int intDay = int.Parse(strDay);
                    int intMonth = int.Parse(strMonth);
                    int intYear = int.Parse(strYear);

                    int intHr = int.Parse(strHour);
                    int intMin = int.Parse(strMinute);
                    int intSec = int.Parse(strSecond);

                    // The DateTime kind is Unspecified, and ToLocalTime treats that as UTC, so the
                    // value is shifted by the machine's offset.
                    var utcDateTime = new DateTime(intYear, intMonth, intDay,
                                                   intHr, intMin, intSec);

                    resultValue = utcDateTime.ToLocalTime();
                }
            }
            catch (Exception)
            {
                string errorText = "Input ('" + timeStampString.Trim() + "') is invalid !";

                throw new Exception(errorText);
            }

            return resultValue;
        }

        /// <summary>
        /// Converts a dateTime into String
        /// </summary>
        /// <param name="timeStampInput">DateTime</param>
        /// <returns>String representation of the input time</returns>
        public static string ParseTimeStampIntoString(DateTime? timeStampInput)
        {
            string retVal = null;

            try
            {
                if (timeStampInput.HasValue == true)
                {
                    // Uses a 12-hour clock with an AM/PM designator and "/" separators, so the
                    // output cannot be read back by the dd-MM-yyyy parsers above. Null input
                    // returns null.
                    retVal = timeStampInput.Value.ToString("dd/MM/yyyy hh:mm:ss tt");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return retVal;
        }

        /// <summary>
        /// Gets the text from a Dictionary object.
        /// If the value is not found, then returns a empty string
        /// </summary>
        /// <param name="htDictionary">The Dictionary object</param>
        /// <param name="key">property name</param>
        /// <returns>Dictionary string value. Returns a empty string if the property is not found</returns>
        public static string GetDictionaryText(Dictionary<string, string> htDictionary, string key)
        {
            string retVal = string.Empty;

            // Tries the trimmed key as given first, then its lowercase form; a key stored in upper
            // or mixed case that differs from both is not found. A null key throws.
            key = key.Trim();

            string lowerString = key.ToLower();

            if (htDictionary.ContainsKey(key) == true)
            {
                retVal = htDictionary[key];
            }
            else if (htDictionary.ContainsKey(lowerString) == true)
            {
                retVal = htDictionary[lowerString];
            }

            return retVal;
        }

        /// <summary>
        /// Checks if the input text is a valid integer input without any Decimal Point or Comma or Dash
        /// </summary>
        /// <param name="text">Input text</param>
        /// <returns>True if the text is valid integer type input. Otherwise return false</returns>
        public static bool IsIntWithoutDecimal(string text)
        {
            text = text ?? string.Empty;

            text = text.Trim();

            int result;

            // Rejects any sign, group separator or decimal point before parsing, so only unsigned
            // whole numbers within int range pass.
            bool isError = text.Contains(".") || text.Contains(",") || text.Contains("-") || (text.Length <= 0);

            bool retVal;

            if (isError == true)
            {
                retVal = false;
            }
            else
            {
                bool canParse = int.TryParse(text, out result);

                if (canParse == false)
                {
                    retVal = false;
                }
                else
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets the integer from a input text
        /// </summary>
        /// <param name="text">Input text</param>
        /// <returns>Returns text if parse succeeds. Returns 0 otherwise</returns>
        public static int GetIntFromText(string text)
        {
            int val = 0;

            try
            {
                // Null, blank, non-numeric or out-of-range text all fall back to 0, so a result of
                // 0 does not mean the text was "0".
                val = int.Parse(text);
            }
            catch
            {
            }

            return val;
        }

        /// <summary>
        /// Converts the input into its translation key
        /// </summary>
        /// <param name="input">Input Text</param>
        /// <returns>Other than the known texts, returns Input text as is</returns>
        public static string GetTransText(string input)
        {
            string retVal = input;

            // "TRUE" in any case maps to "txtYes" and "textyes" maps to "txtYes"; any other input,
            // including null, is returned unchanged.
            if (TextEquals(input, "TRUE") == true)
            {
                retVal = "txtYes";
            }
            else if (TextEquals(input, "textyes") == true)
            {
                retVal = "txtYes";
            }

            return retVal;
        }

        /// <summary>
        /// Checks if all characters in a string are numeric digits
        /// </summary>
        /// <param name="numberText">Input String</param>
        /// <returns>True if all characters are numeric digits. False, otherwise</returns>
        public static bool IsAllCharactersAreNumericDigits(string numberText)
        {
            bool retVal;

            if (IsEmpty(numberText) == true) return false;

            retVal = true;

            char[] individualChars = numberText.ToCharArray();

            for (int i = 0; i < individualChars.Length; i++)
            {
                char individualChar = individualChars[i];

                // Char.IsDigit also accepts Unicode decimal digits from other scripts, not only
                // 0-9.
                retVal = retVal && Char.IsDigit(individualChar);

                if (retVal == false)
                {
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets all string seperated by a seperator
        /// </summary>
        /// <param name="lstText">input List of Strings</param>
        /// <param name="delimieter">Seperator String</param>
        /// <param name="includeOnlyUnique">Include only unique string values</param>
        /// <returns>Seperated string</returns>
        public static string GetAllText(List<string> lstText, string delimieter, bool includeOnlyUnique)
        {
            // An empty list returns null, not an empty string; a null list throws.
            string totalString = null;

            if (lstText.Count > 0)
            {
                totalString = string.Empty;

                Dictionary<string, string> htDictionary = new Dictionary<string, string>();

                for (int counter = 0; counter < lstText.Count; counter++)
                {
                    string singleString = lstText[counter];

                    if (includeOnlyUnique == true)
                    {
                        // Duplicates are detected after trimming and lowercasing, but the
                        // untrimmed original text is the one joined.
                        string lowerCaseString = singleString.ToLower().Trim();

                        if (htDictionary.ContainsKey(lowerCaseString) == true)
                        {
                            continue;
                        }
                        else
                        {
                            htDictionary.Add(lowerCaseString, string.Empty);
                        }
                    }

                    // Joining relies on the length of the text built so far, so an empty first
                    // item means the next item is not preceded by the delimiter.
                    if (totalString.Length == 0)
                    {
                        totalString = singleString;
                    }
                    else
                    {
                        totalString = totalString + delimieter + singleString;
                    }
                }
            }

            return totalString;
        }

        /// <summary>
        /// Gets all keys in the form of a string list, from an input dictionary
        /// </summary>
        /// <param name="dict">Input Dictionary</param>
        /// <returns>all string keys in the form of a string list</returns>
        public static List<string> GetStringKeys(System.Collections.IDictionary dict)
        {
            List<string> lstKeys = new List<string>();

            IDictionaryEnumerator dictIterator = dict.GetEnumerator();

            while (dictIterator.MoveNext() == true)
            {
                DictionaryEntry dictionaryEntry = (DictionaryEntry)dictIterator.Current;

                // A null key would throw here; every key is converted with ToString.
                lstKeys.Add(dictionaryEntry.Key.ToString());
            }

            return lstKeys;
        }

        /// <summary>
        /// Checks if a mail ID is a valid MailID
        /// </summary>
        /// <param name="email">input mailID</param>
        /// <returns>True if mail ID is valid; False otherwise</returns>
        public static bool IsValidEmail(string email)
        {
            // Lowercasing first lets the pattern use lowercase classes only; a null email throws.
            email = email.ToLower();

            Regex emailRegex = new Regex("(^[a-z0-9._%-]+@[a-z0-9.-]+\\.[a-z]{2,4}$)");

            Match emailMatch = emailRegex.Match(email);

            bool retVal = emailMatch.Success;

            return retVal;
        }
    }
}
