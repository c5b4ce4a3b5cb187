/*
 * Static helpers that mostly turn loosely typed values, such as database fields, into numbers,
 * flags, dates, text and typed objects, and that return a default instead of throwing for most bad
 * input. Two separate number-to-words paths exist: NumberToWords walks a fixed nine-digit array in
 * crore, lac and thousand groups, while NumberToGenericWords recurses over the digit string
 * through TranslateWholeNumber, Tens, Ones and TranslateCents. Reflection helpers move data
 * between object lists, DataTable rows and IDataReader rows by matching property names to column
 * names. IsValidEmail depends on a set order of calls: it clears the per-thread invalidEmail flag,
 * lets Regex.Replace call DomainMapper, which may set that flag, and only then runs the address
 * pattern.
 */
using RennoTra.Common.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace RennoTra.Common
{
    public class AppCommon
    {
        /// <summary>
        /// Carries DomainMapper's failure back to IsValidEmail, because a MatchEvaluator callback
        /// can only return the replacement text; being per-thread, concurrent validations on
        /// different threads do not see each other's flag.
        /// </summary>
        [ThreadStatic]
        private static bool invalidEmail;

        /// <summary>
        /// Treats two nulls as equal and a null against a non-null array as unequal; otherwise
        /// arrays match only when the lengths and every byte agree, so {1,2} against {1,2,0} is
        /// false.
        /// </summary>
        public static bool Compare(byte[] operand1, byte[] operand2)
        {
            bool methodResult = true;
            try
            {
                if (operand1 == null && operand2 == null)
                {
                    methodResult = true;
                }
                else if (operand1 == null && operand2 != null)
                {
                    methodResult = false;
                }
                else if (operand1 != null && operand2 == null)
                {
                    methodResult = false;
                }
                else if (operand1.Length != operand2.Length)
                {
                    methodResult = false;
                }
                else
                {
                    // Scans from the last byte down and stops at the first difference, so the time
                    // taken depends on where the arrays differ.
                    for (int i = operand1.Length - 1; i >= 0; i--)
                    {
                        if (operand1[i] != operand2[i])
                        {
                            methodResult = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                methodResult = false;
            }
            return methodResult;
        }

        /// <summary>
        /// Each object overload in this family returns zero for null or DBNull and otherwise parses
        /// the value's ToString text through the matching string overload, so a boxed 42 and the
        /// text "42" give the same result.
        /// </summary>
        public static byte ToByte(object value)
        {
            byte methodResult = 0;
            try
            {
                if (value != null && value != DBNull.Value)
                {
                    methodResult = AppCommon.ToByte(value.ToString());
                }
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        public static byte ToByte(string value)
        {
            byte methodResult = 0;
            try
            {
                // TryParse leaves the out value at zero when the text is null, empty, out of range
                // or not a number, and parses with the current culture; "300" is out of range for
                // byte and therefore yields 0.
                byte.TryParse(value, out methodResult);
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        public static short ToInt16(object value)
        {
            short methodResult = 0;
            try
            {
                if (value != null && value != DBNull.Value)
                {
                    methodResult = AppCommon.ToInt16(value.ToString());
                }
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        public static short ToInt16(string value)
        {
            short methodResult = 0;
            try
            {
                // Same rule as the byte case: text outside the range of short, such as "40000",
                // yields 0 instead of throwing.
                short.TryParse(value, out methodResult);
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        public static int ToInt32(object value)
        {
            int methodResult = 0;
            try
            {
                if (value != null && value != DBNull.Value)
                {
                    methodResult = AppCommon.ToInt32(value.ToString());
                }
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        public static int ToInt32(string value)
        {
            int methodResult = 0;
            try
            {
                int.TryParse(value, out methodResult);
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        public static long ToInt64(object value)
        {
            long methodResult = 0;
            try
            {
                if (value != null && value != DBNull.Value)
                {
                    methodResult = AppCommon.ToInt64(value.ToString());
                }
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        public static long ToInt64(string value)
        {
            long methodResult = 0;
            try
            {
                long.TryParse(value, out methodResult);
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        public static decimal ToDecimal(object value)
        {
            decimal methodResult = default;
            try
            {
                if (value != null && value != DBNull.Value)
                {
                    // A decimal passes through its current-culture text and is parsed back with
                    // the same culture, so the separator survives the trip.
                    methodResult = AppCommon.ToDecimal(value.ToString());
                }
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        public static decimal ToDecimal(string value)
        {
            decimal methodResult = default;
            try
            {
                // Digit grouping allowed by the current culture is accepted, while text that fails
                // to parse leaves zero.
                decimal.TryParse(value, out methodResult);
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        public static double ToDouble(object value)
        {
            double methodResult = 0;
            try
            {
                if (value != null && value != DBNull.Value)
                {
                    methodResult = AppCommon.ToDouble(value.ToString());
                }
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        public static double ToDouble(string value)
        {
            double methodResult = 0;
            try
            {
                double.TryParse(value, out methodResult);
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        public static float ToSingle(object value)
        {
            float methodResult = 0;
            try
            {
                if (value != null && value != DBNull.Value)
                {
                    methodResult = AppCommon.ToSingle(value.ToString());
                }
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        public static float ToSingle(string value)
        {
            float methodResult = 0;
            try
            {
                float.TryParse(value, out methodResult);
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        public static bool ToBoolean(object value)
        {
            bool methodResult = false;
            try
            {
                if (value != null && value != DBNull.Value)
                {
                    methodResult = AppCommon.ToBoolean(value.ToString());
                }
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        /// <summary>
        /// Only "1" or the culture-insensitive word for true in any casing gives true; "0", "yes",
        /// "false", null and empty all give false.
        /// </summary>
        public static bool ToBoolean(string value)
        {
            bool methodResult = false;
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (value == "1" || value.Equals(bool.TrueString, StringComparison.CurrentCultureIgnoreCase))
                    {
                        methodResult = true;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        /// <summary>
        /// Unlike the other object overloads this one does not test for DBNull; Convert.ToDateTime
        /// throws an InvalidCastException for DBNull, which the catch absorbs, so DBNull, null and
        /// unparsable values all yield the current local time.
        /// </summary>
        public static DateTime ToDateTime(object value)
        {
            // The fallback is the moment of the call rather than DateTime.MinValue, so callers
            // cannot tell a failed conversion from a real value by comparing with a fixed date.
            DateTime methodResult = DateTime.Now;
            try
            {
                if (value != null)
                {
                    methodResult = Convert.ToDateTime(value);
                }
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        /// <summary>
        /// Null or empty text, or text that Convert.ToDateTime cannot parse with the current
        /// culture, returns the current local time.
        /// </summary>
        public static DateTime ToDateTime(string value)
        {
            DateTime methodResult = DateTime.Now;
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    methodResult = Convert.ToDateTime(value);
                }
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        /// <summary>
        /// Rounds by formatting with a fixed number of decimals and parsing the text back, so the
        /// rounding rule is the one used by double.ToString; zero or negative places round to a
        /// whole number.
        /// </summary>
        public static double Round(double value, int decimalPlaces)
        {
            double methodResult = 0;
            string stringValue = string.Empty;
            try
            {
                if (decimalPlaces <= 0)
                {
                    stringValue = value.ToString("0");
                }
                else
                {
                    // For decimalPlaces 2 the pattern becomes "0.00", so 3.14159 formats as "3.14"
                    // and parses back to 3.14.
                    stringValue = value.ToString("0." + "0".PadRight(decimalPlaces, '0'));
                }
                // Both the format and the parse use the current culture, so the decimal separator
                // written is the one read back; any parse failure leaves 0.
                methodResult = AppCommon.ToDouble(stringValue);
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        /// <summary>
        /// Delegates to the three-argument overload with nearest rounding, where an exact midpoint
        /// goes up.
        /// </summary>
        public static double RoundInMultipleOf(double valueToRound, double inMultipleOf)
        {
            double methodResult = 0;
            try
            {
                methodResult = RoundInMultipleOf(valueToRound, inMultipleOf, false);
            }
            catch (Exception)
            {
                throw;
            }
            return methodResult;
        }

        /// <summary>
        /// Rounds to the nearest multiple by looking at the remainder, or always upwards when
        /// forceCeiling is set.
        /// </summary>
        public static double RoundInMultipleOf(double valueToRound, double inMultipleOf, bool forceCeiling)
        {
            double methodResult = 0;
            try
            {
                // A zero multiple would make the division and remainder produce NaN or infinity,
                // so both a zero value and a zero multiple return 0 directly.
                if (valueToRound == 0 || inMultipleOf == 0)
                {
                    methodResult = 0;
                }
                else
                {
                    // The remainder is normalised to the range 0 to inMultipleOf, so negative
                    // values work: 7 by 5 leaves remainder 2, below 2.5, so Floor(1.4)*5 = 5; 8
                    // leaves 3, so Ceiling(1.6)*5 = 10; -7 leaves (-2+5)%5 = 3, so Ceiling(-1.4)*5
                    // = -5.
                    methodResult = ((forceCeiling == false) && ((valueToRound % inMultipleOf + inMultipleOf) % inMultipleOf < inMultipleOf / 2)) ? Math.Floor(valueToRound / inMultipleOf) * inMultipleOf : Math.Ceiling(valueToRound / inMultipleOf) * inMultipleOf;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return methodResult;
        }

        /// <summary>
        /// Enum.ToObject does not check that the number is a defined member, so an undefined number
        /// still returns a value of T; a T that is not an enum makes it throw ArgumentException.
        /// </summary>
        public static T NumToEnum<T>(int number)
        {
            return (T)Enum.ToObject(typeof(T), number);
        }

        /// <summary>
        /// Spells a number using the Indian grouping of crore, lac, thousand and hundred, with the
        /// fractional digits read one by one; 1234 gives "One Thousand Two Hundred and Thirty Four
        /// " and 1234.5 gives "One Thousand Two Hundred Thirty Four and Five ", each with a
        /// trailing space.
        /// </summary>
        public static string NumberToWords(double number)
        {
            StringBuilder wordNumber = new StringBuilder(string.Empty);
            int maxValue = 1000000000;
            // Values of one billion or more skip all the work and return an empty string; negative
            // values pass this test and are handled through Math.Abs.
            if (number < maxValue)
            {
                try
                {
                    string[] fixedPartDigits = { "Zero ", "One ", "Two ", "Three ", "Four ", "Five ", "Six ", "Seven ", "Eight ", "Nine " };
                    string stringValue = Math.Abs(number).ToString();
                    int stringLength = stringValue.Length;
                    int decimalPointIndex = stringValue.IndexOf('.');
                    bool isDecimalPointExists = true;
                    // A whole number gets a ".0" suffix so the splitting below has a decimal point
                    // to work from; the flag remembers that the fraction was added here, which
                    // later decides where "and" goes and stops "Zero" from being spoken.
                    if (decimalPointIndex < 0)
                    {
                        stringValue = stringValue + ".0";
                        stringLength = stringLength + 2;
                        decimalPointIndex = stringLength - 2;
                        isDecimalPointExists = false;
                    }
                    // Holds up to nine whole digits with index 0 as the units digit; unused high
                    // positions stay zero, which makes their groups come out empty.
                    int[] wholePartDigits = new int[9];
                    int[] fractionalPartDigits = new int[stringLength - decimalPointIndex - 1];
                    int digitIndex = 0;
                    // Walks the integer digits from right to left, so for "1234" the array becomes
                    // 4,3,2,1,0,0,0,0,0.
                    for (int index = decimalPointIndex - 1; index >= 0; index--)
                    {
                        wholePartDigits[digitIndex] = ToInt32(stringValue[index].ToString());
                        digitIndex++;
                    }
                    digitIndex = 0;
                    for (int index = decimalPointIndex + 1; index < stringLength; index++)
                    {
                        fractionalPartDigits[digitIndex] = ToInt32(stringValue[index].ToString());
                        digitIndex++;
                    }
                    string concatenatedString = string.Empty;
                    // Digits 8 and 7 form the crore group, 6 and 5 the lac group and 4 and 3 the
                    // thousand group; a group whose two digits are zero gives an empty string and
                    // is left out together with its name.
                    concatenatedString = TwoDigitGroupToWords(wholePartDigits[8], wholePartDigits[7]);
                    if (!string.IsNullOrEmpty(concatenatedString))
                    {
                        wordNumber.Append(concatenatedString + "Crore ");
                    }
                    concatenatedString = TwoDigitGroupToWords(wholePartDigits[6], wholePartDigits[5]);
                    if (!string.IsNullOrEmpty(concatenatedString))
                    {
                        wordNumber.Append(concatenatedString + "Lac ");
                    }
                    concatenatedString = TwoDigitGroupToWords(wholePartDigits[4], wholePartDigits[3]);
                    if (!string.IsNullOrEmpty(concatenatedString))
                    {
                        wordNumber.Append(concatenatedString + "Thousand ");
                    }
                    if (wholePartDigits[2] != 0)
                    {
                        wordNumber.Append(fixedPartDigits[wholePartDigits[2]] + "Hundred ");
                    }
                    concatenatedString = TwoDigitGroupToWords(wholePartDigits[1], wholePartDigits[0]);
                    if (!string.IsNullOrEmpty(concatenatedString))
                    {
                        // For a whole number, "and" comes before the last two digits when
                        // something precedes them, so 105 reads "One Hundred and Five "; when
                        // there was a real fraction the "and" is kept for the fraction instead.
                        if (isDecimalPointExists || string.IsNullOrEmpty(wordNumber.ToString()))
                        {
                            wordNumber.Append(concatenatedString);
                        }
                        else
                        {
                            wordNumber.Append("and " + concatenatedString);
                        }
                    }
                    // Each fractional digit is spoken on its own, so .25 gives "Two Five " and not
                    // twenty-five; zero as a whole number leaves the text empty, so 0 returns "".
                    if (isDecimalPointExists)
                    {
                        if (!string.IsNullOrEmpty(wordNumber.ToString()))
                        {
                            wordNumber.Append("and ");
                        }
                        for (int index = 0; index < fractionalPartDigits.Length; index++)
                        {
                            wordNumber.Append(fixedPartDigits[fractionalPartDigits[index]]);
                        }
                    }
                    // The sign was dropped by Math.Abs and is restored here as a prefix.
                    if (number < 0)
                    {
                        wordNumber.Insert(0, "Negative ");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return wordNumber.ToString();
        }

        public static string NumberToGenericWords(double numb)
        {
            return NumberToGenericWords(numb.ToString());
        }

        /// <summary>
        /// Splits the text at the first dot, spells the whole part with TranslateWholeNumber and,
        /// when the fraction is above zero, appends its digits one by one after "And"; any
        /// exception, such as non-numeric or null text, yields an empty string.
        /// </summary>
        public static string NumberToGenericWords(string numb)
        {
            string retVal = "";
            string updatedNumb = numb;
            string getDecimalValue = "";
            string decimalValue = "";
            try
            {
                int checkDecimalValue = numb.IndexOf(".");
                // The test is greater than zero, so text starting with the dot, such as ".5", is
                // not split and goes to TranslateWholeNumber unchanged.
                if (checkDecimalValue > 0)
                {
                    updatedNumb = numb.Substring(0, checkDecimalValue);
                    getDecimalValue = numb.Substring(checkDecimalValue + 1);
                    // A fraction of all zeros adds no fraction words, so "12.00" gives "Twelve";
                    // "12.05" gives "Twelve And " followed by " Zero Five", since TranslateCents
                    // puts a space before every digit.
                    if (Convert.ToDecimal(getDecimalValue) > 0)
                    {
                        decimalValue = TranslateCents(getDecimalValue);
                    }
                }
                retVal = string.Format(decimalValue == "" ? "{0}" : "{0} And {1}", TranslateWholeNumber(updatedNumb).Trim(), decimalValue);
            }
            catch { }
            return retVal;
        }

        /// <summary>
        /// Title-cases by the current thread's culture; words written entirely in capitals are left
        /// as they are by ToTitleCase, and a null value throws.
        /// </summary>
        public static string ToProperCase(string value)
        {
            try
            {
                return System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(value);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Null and DBNull both map to an empty string, so callers can use the result without a
        /// null check.
        /// </summary>
        public static string ToString(object value)
        {
            string methodResult = string.Empty;
            try
            {
                if (value != null && value != DBNull.Value)
                {
                    methodResult = Convert.ToString(value);
                }
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        /// <summary>
        /// Spells a two-digit group: a zero tens digit uses the units alone, with zero giving an
        /// empty string; a tens digit of one picks a teen; higher tens digits join a tens word with
        /// a units word, so (4,7) gives "Forty Seven " and (0,0) gives "".
        /// </summary>
        private static string TwoDigitGroupToWords(int leftDigit, int rightDigit)
        {
            StringBuilder convertedString = new StringBuilder(string.Empty);
            string[] cardinalPermutations = { string.Empty, "One ", "Two ", "Three ", "Four ", "Five ", "Six ", "Seven ", "Eight ", "Nine " };
            string[] teenPermutations = { "Ten ", "Eleven ", "Twelve ", "Thirteen ", "Fourteen ", "Fifteen ", "Sixteen ", "Seventeen ", "Eighteen ", "Nineteen " };
            string[] decimalPermutations = { string.Empty, string.Empty, "Twenty ", "Thirty ", "Forty ", "Fifty ", "Sixty ", "Seventy ", "Eighty ", "Ninety " };
            try
            {
                if (leftDigit == 0)
                {
                    convertedString.Append(cardinalPermutations[rightDigit]);
                }
                else if (leftDigit == 1)
                {
                    convertedString.Append(teenPermutations[rightDigit]);
                }
                else
                {
                    convertedString.Append(decimalPermutations[leftDigit]);
                    convertedString.Append(cardinalPermutations[rightDigit]);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return convertedString.ToString();
        }

        /// <summary>
        /// Builds an empty DataTable named after T with one column per property that TypeDescriptor
        /// reports, typed like the property.
        /// </summary>
        public static DataTable CreateTable<T>()
        {
            DataTable methodResult = null;
            try
            {
                Type entityType = typeof(T);
                if (entityType != null)
                {
                    methodResult = new DataTable(entityType.Name);
                    PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(entityType);
                    if (properties != null)
                    {
                        foreach (PropertyDescriptor descriptor in properties)
                        {
                            // A Nullable property becomes a column of its underlying type, because
                            // DataColumn cannot take a Nullable type; null values then live in the
                            // column as DBNull.
                            if (Nullable.GetUnderlyingType(descriptor.PropertyType) != null)
                            {
                                methodResult.Columns.Add(descriptor.Name, Nullable.GetUnderlyingType(descriptor.PropertyType));
                            }
                            else
                            {
                                methodResult.Columns.Add(descriptor.Name, descriptor.PropertyType);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return methodResult;
        }

        /// <summary>
        /// Counts whole calendar days from secondDate to firstDate with the times of day dropped;
        /// the 10th minus the 1st of the same month gives 9, or 10 with inclusive set, and the
        /// result is negative when firstDate is the earlier date.
        /// </summary>
        public static int DateDiff(DateTime firstDate, DateTime secondDate, bool inclusive)
        {
            int methodResult = 0;
            try
            {
                methodResult = firstDate.Date.Subtract(secondDate.Date).Days;
                if (inclusive)
                {
                    methodResult = methodResult + 1;
                }
            }
            catch (Exception ex)
            {

            }
            return methodResult;
        }

        /// <summary>
        /// Appends one row per list item to the table passed in and returns that same table; a null
        /// list or table leaves the table untouched.
        /// </summary>
        public static DataTable FillDataTableFromList<T>(IList<T> lst, DataTable dataTable)
        {
            DataRow dataRow = null;
            try
            {
                if (lst != null && dataTable != null)
                {
                    var entryType = typeof(T);
                    if (entryType != null)
                    {
                        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(entryType);
                        if (properties != null)
                        {
                            foreach (var item in lst)
                            {
                                dataRow = dataTable.NewRow();
                                foreach (PropertyDescriptor property in properties)
                                {
                                    // A property is copied only when a column of the same name
                                    // exists and its type's full name is exactly the column
                                    // type's, so a Nullable property does not fill a column of its
                                    // underlying type and that cell keeps the column's default.
                                    if (dataTable.Columns.Contains(property.Name) && property.PropertyType.FullName == dataTable.Columns[property.Name].DataType.FullName)
                                    {
                                        dataRow[property.Name] = property.GetValue(item);
                                    }
                                }
                                dataTable.Rows.Add(dataRow);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataTable;
        }

        /// <summary>
        /// Loads an assembly from a file path and opens one of its embedded resources;
        /// GetManifestResourceStream returns null when no resource has that name, and a returned
        /// stream belongs to the caller.
        /// </summary>
        public static Stream GetExternalAssamblyResourceStream(string assamblyName, string resourceName)
        {
            Stream methodResult = null;
            try
            {
                // Going through ToString makes a null name empty, so null, empty and all-blank
                // names all throw ArgumentNullException before any load is tried.
                if (string.IsNullOrEmpty(ToString(assamblyName).Trim()))
                {
                    throw new ArgumentNullException("assamblyName", "Invalid Assambly Name.");
                }
                else if (string.IsNullOrEmpty(ToString(resourceName).Trim()))
                {
                    throw new ArgumentNullException("resourceName", "Invalid Resource Name.");
                }

                Assembly assamblyFile = Assembly.LoadFrom(assamblyName);
                if (assamblyFile != null)
                {
                    methodResult = assamblyFile.GetManifestResourceStream(resourceName);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return methodResult;
        }

        /// <summary>
        /// Reads every remaining row of the reader into a new T made with its parameterless
        /// constructor; the reader is left at its end and is not closed here, and a null reader
        /// gives an empty list.
        /// </summary>
        public static List<T> GetListFromDataReader<T>(IDataReader dr)
        {
            try
            {
                List<T> lst = new List<T>();
                T obj;
                Type entityType = typeof(T);
                if (dr != null && entityType != null)
                {
                    // Column names are collected once before the loop, and List.Contains compares
                    // them case-sensitively, so a property is filled only when its name matches a
                    // column name exactly.
                    List<string> fieldNames = new List<string>();
                    for (int index = 0; index < dr.FieldCount; index++)
                    {
                        fieldNames.Add(dr.GetName(index));
                    }

                    while (dr.Read())
                    {
                        obj = Activator.CreateInstance<T>();
                        if (obj != null)
                        {
                            foreach (PropertyInfo propInfo in entityType.GetProperties())
                            {
                                // DBNull cells are skipped and keep the property's default; other
                                // values are assigned as they are, so a column whose type does not
                                // fit the property makes SetValue throw, and that is rethrown.
                                if (propInfo.CanWrite && fieldNames.Contains(propInfo.Name) && !ReferenceEquals(dr[propInfo.Name], DBNull.Value))
                                {
                                    propInfo.SetValue(obj, dr[propInfo.Name], null);
                                }
                            }
                        }
                        lst.Add(obj);
                    }
                }
                return lst;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Converts each DataRow into a new T by matching column names to public properties; unlike
        /// the reader version this returns null, not an empty list, when the table is null.
        /// </summary>
        public static List<T> GetListFromDataTable<T>(DataTable dataTable)
        {
            List<T> lst = null;
            try
            {
                Type entityType = typeof(T);
                if (dataTable != null && entityType != null)
                {
                    PropertyInfo property = null;
                    object obj = null;
                    lst = new List<T>();
                    foreach (DataRow row in dataTable.Rows)
                    {
                        obj = Activator.CreateInstance(entityType);
                        if (obj != null)
                        {
                            foreach (DataColumn column in dataTable.Columns)
                            {
                                property = entityType.GetProperty(column.ColumnName);
                                object columnValue = row[column.ColumnName];
                                if (property != null && columnValue != null && property.CanWrite)
                                {
                                    // A value is set only when its runtime type is the property's
                                    // type or the underlying type of a Nullable property; DBNull
                                    // cells have type DBNull and match neither, so they leave the
                                    // default.
                                    if (property.PropertyType.FullName == row[property.Name].GetType().FullName)
                                    {
                                        property.SetValue(obj, columnValue, null);
                                    }
                                    else if (Nullable.GetUnderlyingType(property.PropertyType) != null && Nullable.GetUnderlyingType(property.PropertyType).FullName == row[property.Name].GetType().FullName)
                                    {
                                        property.SetValue(obj, columnValue, null);
                                    }
                                }
                            }
                            lst.Add((T)obj);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lst;
        }

        /// <summary>
        /// Returns the largest argument, or 0 when none are passed; sorting costs n log n.
        /// </summary>
        public static double GetMaximumValue(params double[] array)
        {
            double methodResult = 0;
            try
            {
                if (array != null && array.Length > 0)
                {
                    // Sorting a copy keeps an array passed straight in as the params argument in
                    // its original order.
                    array = array.ToArray();
                    Array.Sort(array);
                    methodResult = array[array.Length - 1];
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return methodResult;
        }

        public static int GetMaximumValue(params int[] array)
        {
            int methodResult = 0;
            try
            {
                if (array != null && array.Length > 0)
                {
                    array = array.ToArray();
                    Array.Sort(array);
                    methodResult = array[array.Length - 1];
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return methodResult;
        }

        public static double GetMinimumValue(params double[] array)
        {
            double methodResult = 0;
            try
            {
                if (array != null && array.Length > 0)
                {
                    array = array.ToArray();
                    Array.Sort(array);
                    methodResult = array[0];
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return methodResult;
        }

        public static int GetMinimumValue(params int[] array)
        {
            int methodResult = 0;
            try
            {
                if (array != null && array.Length > 0)
                {
                    array = array.ToArray();
                    Array.Sort(array);
                    methodResult = array[0];
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return methodResult;
        }

        /// <summary>
        /// Builds text of the requested length from the given characters; a single character is
        /// repeated, so "x" with 4 gives "xxxx", while null or empty characters, or a length of
        /// zero or less, give an empty string.
        /// </summary>
        public static string GetRandomValue(string charsToUse, int randomValueLength)
        {
            string methodResult = string.Empty;
            try
            {
                char[] charsArray = charsToUse.ToCharArray();
                if (charsArray.Length == 1 && randomValueLength > 0)
                {
                    // PadLeft fills up to the total width with the same character, so the
                    // one-character string becomes the full length.
                    methodResult = charsToUse.PadLeft(randomValueLength, charsArray[0]);
                }
                else if (charsArray.Length > 1 && randomValueLength > 0)
                {
                    var crypto = new RNGCryptoServiceProvider();
                    byte[] randomArray = new byte[randomValueLength];
                    // GetNonZeroBytes gives values from 1 to 255, and each byte picks a character
                    // by its remainder: with five characters a byte of 7 picks index 2.
                    crypto.GetNonZeroBytes(randomArray);
                    StringBuilder randomString = new StringBuilder(randomValueLength);

                    foreach (byte b in randomArray)
                    {
                        randomString.Append(charsArray[b % charsArray.Length]);
                    }

                    methodResult = randomString.ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        /// <summary>
        /// Reads a public property by name through reflection and returns null when the type has no
        /// such property; a null item throws, and the exception passes out unchanged.
        /// </summary>
        public static object GetValueByProperty(object item, string propertyName)
        {
            object methodResult = null;
            try
            {
                if (item.GetType().GetProperty(propertyName) != null)
                {
                    methodResult = item.GetType().GetProperty(propertyName).GetValue(item);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return methodResult;
        }

        /// <summary>
        /// Counts as connected only when a request to a fixed web address gets a response; any
        /// exception, including a timeout or an error status, returns false.
        /// </summary>
        public static bool IsInternetConnected()
        {
            var request = WebRequest.Create("http://www.CD.com/");
            try
            {
                request.GetResponse().Close();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                request = null;
            }
        }

        /// <summary>
        /// Uses double.TryParse with the current culture's default styles, so signs, exponents and
        /// group separators such as "1,000" in many cultures count as numeric.
        /// </summary>
        public static bool IsNumeric(string value)
        {
            bool methodResult = false;
            double result = 0;
            try
            {
                methodResult = double.TryParse(value, out result);
            }
            catch (Exception ex)
            {
            }
            return methodResult;
        }

        /// <summary>
        /// Validates in two steps: the domain after the @ is first converted to its ASCII form, and
        /// a domain that cannot be converted fails at once; the converted address must then match
        /// the pattern.
        /// </summary>
        public static bool IsValidEmail(string value)
        {
            // The flag lives on across calls on the same thread, so it has to be cleared before
            // Regex.Replace can call DomainMapper.
            invalidEmail = false;
            try
            {
                // The pattern captures the @ as group 1 and everything after it as group 2, which
                // is the shape DomainMapper expects; the replacement is bounded to 200 ms, and a
                // null value throws ArgumentNullException, which the catch below does not handle.
                value = Regex.Replace(value, @"(@)(.+)$", DomainMapper, RegexOptions.None, TimeSpan.FromMilliseconds(200));
                
                if (invalidEmail)
                {
                    return false;
                }

                // The local part is either quoted or starts and ends with a letter or digit with
                // no two dots in a row; the domain is either a bracketed four-part numeric literal
                // or dot-separated labels whose last label is 2 to 24 characters.
                return Regex.IsMatch(value, @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                // A pattern that runs past its time limit counts as invalid instead of throwing.
                return false;
            }
        }

        /// <summary>
        /// Reverse a string
        /// </summary>
        /// <param name="s">The string to be reversed</param>
        public static string Reverse(string s)
        {
            // Null, empty or whitespace-only input gives null, not an empty string.
            if (string.IsNullOrWhiteSpace(s))
                return null;

            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        /// <summary>
        /// Creates a string of spaces
        /// </summary>
        /// <param name="totalWidth">The total width of the string</param>
        public static string Space(int totalWidth)
        {
            // PadLeft never shortens, so a width of 0 or 1 still gives a single space; a negative
            // width throws ArgumentOutOfRangeException.
            return " ".PadLeft(totalWidth);
        }

        /// <summary>
        /// Helper method to encrypt a string into a base 64 string
        /// </summary>
        /// <param name="plainText">Tbe string to be encrypted</param>
        public static string EncryptStream(string plainText)
        {
            if (string.IsNullOrWhiteSpace(plainText))
                return null;

            // The key is the first eight characters of this fixed string as UTF-8 bytes and the
            // initialisation vector is the fixed byte array below; DecryptStream uses the same
            // pair, and the two must stay identical or earlier output can no longer be read back.
            string encKey = "ENCRYPTION_KEY_PLACEHOLDER";
            byte[] encKeyLength = { 1, 2, 3, 4, 5, 6, 7, 8 };
            // Create a buffer to use as the encryption key
            byte[] encKeyData = System.Text.Encoding.UTF8.GetBytes(encKey.Substring(0, 8));
            // Create a new DES crypto service provides
            var dESCrypto = new System.Security.Cryptography.DESCryptoServiceProvider();

            // Create a buffer to the the data that will be encrypted
            byte[] encFirstBuffer = System.Text.Encoding.UTF8.GetBytes(plainText);
            // Create a memory stream to send the data to
            var memoryStream = new MemoryStream();
            var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream,
                                                                             dESCrypto.CreateEncryptor(encKeyData, encKeyLength),
                                                                             System.Security.Cryptography.CryptoStreamMode.Write);
            // Write the encrypt data to the crypto streams
            cryptoStream.Write(encFirstBuffer, 0, encFirstBuffer.Length);
            // FlushFinalBlock writes the last padded block into the memory stream; reading the
            // stream before it would lose the end of the cipher text.
            cryptoStream.FlushFinalBlock();

            // Conver the encrypted data tp a base 64 string
            string encryptedData = Convert.ToBase64String(memoryStream.ToArray());

            // Return the encrypted dtaa
            return encryptedData;
        }

        /// <summary>
        /// Helper to deccrypt a stream of encrypted string
        /// </summary>
        /// <param name="encryptedText">The encrypted string to be decrypted</param>
        public static string DecryptStream(string encryptedText)
        {
            // Reverses EncryptStream: the Base64 text is decoded and run through a DES decryptor
            // with the same key and vector, then read back as UTF-8; bad Base64 throws
            // FormatException and data not made with that key throws a CryptographicException.
            if (string.IsNullOrWhiteSpace(encryptedText))
                return null;

            // Set up the encryption key
            string encKey = "ENCRYPTION_KEY_PLACEHOLDER";
            byte[] encKeyData = new byte[] { };
            // Set up the initialization vector
            byte[] encKeyLength = { 1, 2, 3, 4, 5, 6, 7, 8 };
            byte[] encFirstBuffer = new byte[encryptedText.Length];
            // Create a buffer to user as the encryption key
            encKeyData = System.Text.Encoding.UTF8.GetBytes(encKey.Substring(0, 8));
            // Create a new DES crypto service provider
            var dESCrypto = new System.Security.Cryptography.DESCryptoServiceProvider();

            // Convert the base 64 encrypted text to bytes
            encFirstBuffer = Convert.FromBase64String(encryptedText);

            var memoryStream = new MemoryStream();
            var readCryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream,
                                                                                 dESCrypto.CreateDecryptor(encKeyData, encKeyLength),
                                                                                 System.Security.Cryptography.CryptoStreamMode.Write);
            // Write the encrypted data to the decryptor streams
            readCryptoStream.Write(encFirstBuffer, 0, encFirstBuffer.Length);
            // Padding is checked and removed only when the final block is flushed, so the memory
            // stream holds all of the plain text only after this call.
            readCryptoStream.FlushFinalBlock();

            string decryptedData = System.Text.Encoding.UTF8.GetString(memoryStream.ToArray());

            return decryptedData;
        }

        /// <summary>
        /// Helpter to hash the string into a SHA-256 Hash
        /// </summary>
        /// <param name="inputString">The string to be hashed</param>
        public static string HashSHA256Stream(string inputString)
        {
            // Hashes the UTF-8 bytes of the input and returns 64 uppercase hex characters; a null
            // input throws from GetBytes.
            var hashAlgorithm = System.Security.Cryptography.SHA256.Create();
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(inputString);
            return GetStringFromHash(hashAlgorithm.ComputeHash(inputBytes));
        }

        /// <summary>
        /// Helper to hash the string into a SHA-1 hash
        /// </summary>
        /// <param name="inputString">The string to be hashed</param>
        public static string HashSHA1Stream(string inputString)
        {
            // Same as the SHA-256 helper but with a 20-byte digest, giving 40 uppercase hex
            // characters.
            var hashAlgorithm = System.Security.Cryptography.SHA1.Create();
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(inputString);
            return GetStringFromHash(hashAlgorithm.ComputeHash(inputBytes));
        }

        /// <summary>
        /// Returns the ten language choices in a fixed order, leaving out those whose Data code
        /// appears in ignoredCodes in any casing; calling with no arguments gives all ten, while
        /// passing null explicitly gives an empty list because every check needs a non-null array.
        /// </summary>
        public static List<SelectableDto> GetLanguageRegions(params string[] ignoredCodes)
        {
            List<SelectableDto> results = new List<SelectableDto>();
            if (ignoredCodes != null && !ignoredCodes.Contains("EN", StringComparer.OrdinalIgnoreCase))
            {
                results.Add(new SelectableDto() { Image = $"/assets/260-united-kingdom.png", Data = "EN", Name = "English (EN)" });
            }
            if (ignoredCodes != null && !ignoredCodes.Contains("ZH", StringComparer.OrdinalIgnoreCase))
            {
                results.Add(new SelectableDto() { Image = $"/assets/034-china.png", Data = "ZH", Name = "Chinese (ZH)" });
            }
            if (ignoredCodes != null && !ignoredCodes.Contains("ID", StringComparer.OrdinalIgnoreCase))
            {
                results.Add(new SelectableDto() { Image = $"/assets/209-indonesia.png", Data = "ID", Name = "Indonesian (ID)" });
            }
            if (ignoredCodes != null && !ignoredCodes.Contains("JP", StringComparer.OrdinalIgnoreCase))
            {
                // The match uses the Data value "JP", so a caller has to pass "JP", not the code
                // shown in the Name, to leave this entry out.
                results.Add(new SelectableDto() { Image = $"/assets/063-japan.png", Data = "JP", Name = "Japanese (JA)" });
            }
            if (ignoredCodes != null && !ignoredCodes.Contains("KO", StringComparer.OrdinalIgnoreCase))
            {
                results.Add(new SelectableDto() { Image = $"/assets/094-south-korea.png", Data = "KO", Name = "Korean (KO)" });
            }
            if (ignoredCodes != null && !ignoredCodes.Contains("MS", StringComparer.OrdinalIgnoreCase))
            {
                results.Add(new SelectableDto() { Image = $"/assets/118-malasya.png", Data = "MS", Name = "Malay (MS)" });
            }
            if (ignoredCodes != null && !ignoredCodes.Contains("RU", StringComparer.OrdinalIgnoreCase))
            {
                results.Add(new SelectableDto() { Image = $"/assets/248-russia.png", Data = "RU", Name = "Russian (RU)" });
            }
            if (ignoredCodes != null && !ignoredCodes.Contains("TW", StringComparer.OrdinalIgnoreCase))
            {
                results.Add(new SelectableDto() { Image = $"/assets/202-taiwan.png", Data = "TW", Name = "Chinese (TW)" });
            }
            if (ignoredCodes != null && !ignoredCodes.Contains("TH", StringComparer.OrdinalIgnoreCase))
            {
                results.Add(new SelectableDto() { Image = $"/assets/238-thailand.png", Data = "TH", Name = "Thai (TH)" });
            }
            if (ignoredCodes != null && !ignoredCodes.Contains("VN", StringComparer.OrdinalIgnoreCase))
            {
                results.Add(new SelectableDto() { Image = $"/assets/220-vietnam.png", Data = "VN", Name = "Vietnamese (VN)" });
            }

            return results;
        }

        /// <summary>
        /// Callback for Regex.Replace in IsValidEmail: group 1 is the @ and group 2 the domain,
        /// which is rewritten into its ASCII form, so a Unicode domain comes back in its xn--
        /// encoded form.
        /// </summary>
        private static string DomainMapper(Match match)
        {
            IdnMapping idnMapping = new IdnMapping();
            string domainName = match.Groups[2].Value;
            try
            {
                domainName = idnMapping.GetAscii(domainName);
            }
            catch (ArgumentException)
            {
                // A domain that IdnMapping rejects sets the shared flag and is returned unchanged,
                // so IsValidEmail can reject the address after the replace step.
                invalidEmail = true;
            }
            return match.Groups[1].Value + domainName;
        }

        /// <summary>
        /// Helper to convert whole number to words
        /// </summary>
        /// <param name="number">The string number to be converted</param>
        private static string TranslateWholeNumber(string number)
        {
            // Spells a whole number of up to ten digits by splitting the digit string at its
            // highest group and recursing on both parts; zero, negative, non-numeric or longer
            // inputs give an empty string, because the guard, the default case or the catch leaves
            // the word empty.
            string word = "";
            try
            {
                bool beginsZero = false;//tests for 0XX
                bool isDone = false;//test if already translated
                double dblAmt = (Convert.ToDouble(number));

                if (dblAmt > 0)
                {//test for zero or digit

                    // A leading zero marks a recursive piece of a larger number, such as the "034"
                    // of "1034", and decides whether "and" is put in front.
                    beginsZero = number.StartsWith("0");

                    int numDigits = number.Length;
                    int pos = 0;//store digit grouping
                    string place = "";//digit grouping name:hundres,thousand,etc...
                    switch (numDigits)
                    {
                        case 1://ones' range

                            word = Ones(number);
                            isDone = true;
                            break;

                        case 2://tens' range

                            word = Tens(number);
                            isDone = true;
                            break;

                        case 3://hundreds' range

                            // pos is how many leading digits belong to the group's name: for three
                            // digits it is 1, so "234" becomes Two + Hundred + the rest "34".
                            pos = (numDigits % 3) + 1;
                            place = " Hundred ";
                            break;

                        case 4://thousands' range
                        case 5:
                        case 6:

                            // For four to six digits pos is the digit count mod 4 plus 1: "1234"
                            // splits after one digit and "45000" after two, giving "Forty Five
                            // Thousand" since "000" spells as empty.
                            pos = (numDigits % 4) + 1;
                            place = " Thousand ";
                            break;

                        case 7://millions' range
                        case 8:
                        case 9:

                            // Seven digits split after one, eight after two and nine after three,
                            // so "1000000" gives "One Million".
                            pos = (numDigits % 7) + 1;
                            place = " Million ";
                            break;

                        case 10://Billions's range

                            pos = (numDigits % 10) + 1;
                            place = " Billion ";
                            break;

                        default:

                            isDone = true;
                            break;
                    }

                    if (!isDone)
                    {//if transalation is not done, continue...

                        // For "1234" this gives One + Thousand + the spelling of "234", which is
                        // Two + Hundred + Thirty Four, trimmed to "One Thousand Two Hundred Thirty
                        // Four".
                        word = TranslateWholeNumber(number.Substring(0, pos)) + place + TranslateWholeNumber(number.Substring(pos));

                        //check for leading zeros
                        if (beginsZero)
                        {
                            word = " and " + word.Trim();
                        }
                    }

                    //ignore digit grouping names
                    if (word.Trim().Equals(place.Trim()))
                    {
                        // When both halves spelled as nothing, only the group name would remain,
                        // so the word is cleared instead.
                        word = "";
                    }

                }
            }
            catch { }
            return word.Trim();
        }

        /// <summary>
        /// Helper method to convert two digis in a string to a word
        /// </summary>
        /// <param name="digit">The digit to be convereted</param>
        private static string Tens(string digit)
        {
            // Named cases cover ten to nineteen and round tens; any other positive value splits
            // into its tens and units, so "47" becomes Tens("40") + " " + Ones("7"), "Forty
            // Seven".
            int digt = Convert.ToInt32(digit);
            string name = null;
            switch (digt)
            {
                case 10:
                    name = "Ten";
                    break;
                case 11:
                    name = "Eleven";
                    break;
                case 12:
                    name = "Twelve";
                    break;
                case 13:
                    name = "Thirteen";
                    break;
                case 14:
                    name = "Fourteen";
                    break;
                case 15:
                    name = "Fifteen";
                    break;
                case 16:
                    name = "Sixteen";
                    break;
                case 17:
                    name = "Seventeen";
                    break;
                case 18:
                    name = "Eighteen";
                    break;
                case 19:
                    name = "Nineteen";
                    break;
                case 20:
                    name = "Twenty";
                    break;
                case 30:
                    name = "Thirty";
                    break;
                case 40:
                    name = "Forty";
                    break;
                case 50:
                    name = "Fifty";
                    break;
                case 60:
                    name = "Sixty";
                    break;
                case 70:
                    name = "Seventy";
                    break;
                case 80:
                    name = "Eighty";
                    break;
                case 90:
                    name = "Ninety";
                    break;
                default:
                    // Zero falls through and returns null, and a one-digit value in two-character
                    // text such as "05" builds on Tens("00"), which is null, giving " Five" with a
                    // leading space that callers trim.
                    if (digt > 0)
                    {
                        name = Tens(digit.Substring(0, 1) + "0") + " " + Ones(digit.Substring(1));
                    }
                    break;
            }
            return name;
        }

        /// <summary>
        /// Helper method to convert a digit to psecified name
        /// </summary>
        /// <param name="digit">the digit to be converted</param>
        private static string Ones(string digit)
        {
            // Returns an empty string for zero or any value outside 1 to 9; text that is not a
            // number makes Convert.ToInt32 throw.
            int digt = Convert.ToInt32(digit);
            string name = "";
            switch (digt)
            {
                case 1:
                    name = "One";
                    break;
                case 2:
                    name = "Two";
                    break;
                case 3:
                    name = "Three";
                    break;
                case 4:
                    name = "Four";
                    break;
                case 5:
                    name = "Five";
                    break;
                case 6:
                    name = "Six";
                    break;
                case 7:
                    name = "Seven";
                    break;
                case 8:
                    name = "Eight";
                    break;
                case 9:
                    name = "Nine";
                    break;
            }
            return name;
        }

        /// <summary>
        /// Helper method to convert the decimal part of the amount
        /// </summary>
        /// <param name="cents">String value of the decimal part of the amount</param>
        private static string TranslateCents(string cents)
        {
            // Spells each fractional digit on its own, using "Zero" for 0 because Ones returns
            // nothing for it, so "05" gives " Zero Five" with a space before every word.
            string cts = "", digit = "", engOne = "";
            for (int i = 0; i < cents.Length; i++)
            {
                digit = cents[i].ToString();
                if (digit.Equals("0"))
                {
                    engOne = "Zero";
                }
                else
                {
                    engOne = Ones(digit);
                }
                cts += " " + engOne;
            }
            return cts;
        }

        /// <summary>
        /// Helper to convert a hash into a string
        /// </summary>
        private static string GetStringFromHash(byte[] hash)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "X2" writes each byte as two uppercase hex digits with a leading zero kept, so a
                // byte of 10 becomes "0A" and the text is always twice the byte count.
                result.Append(hash[i].ToString("X2"));
            }
            return result.ToString();
        }
    }
}
