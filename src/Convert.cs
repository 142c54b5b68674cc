/*
 * Wraps the System.Convert conversions so that a failure returns a fixed fallback instead of
 * throwing: an empty string, zero, Decimal.Zero or the null character. Each Async variant only
 * runs the matching synchronous method on the thread pool through Task.Run and awaits it. Callers
 * cannot tell a failed conversion from a genuine zero or empty result.
 */
using System;
using System.Threading.Tasks;

namespace com.galnotia.sw.core.system
{
    /// <summary>
    /// The class name hides System.Convert inside this namespace, so every call to the framework
    /// must carry the System prefix.
    /// </summary>
    public class Convert : BaseClass
    {
        #region Constructors and destructors

        //
        // *************************
        // ** Class constructors  **
        // *************************
        //

        public Convert()
        {
            // Default constructor
            try
            {
            }
            catch (Exception) { /* Suppressed */ }
        }

        #endregion Constructors and destructors

        #region Methods

#region ToString

        public static String ToString(Object Value)
        {
            try
            {
                return System.Convert.ToString(Value);
            }
            catch (Exception) { /* Suppressed */ return String.Empty; }
        }

        public static async Task<String> ToStringAsync(Object Value)
        {
            return await Task.Run(() => Convert.ToString(Value));
        }
#endregion ToString

#region ToInt32

        /// <summary>
        /// Formatting and range errors both land in the catch: the text "12.5" throws
        /// FormatException and gives 0, while the Double 12.5 is rounded to even and gives 12.
        /// </summary>
        public static Int32 ToInt32(Object Value)
        {
            try
            {
                return System.Convert.ToInt32(Value);
            }
            catch (Exception) { /* Suppressed */ return 0; }
        }

        public static async Task<Int32> ToInt32Async(Object Value)
        {
            return await Task.Run(() => Convert.ToInt32(Value));
        }

#endregion ToInt32

#region ToInt64

        public static Int64 ToInt64(Object Value)
        {
            try
            {
                return System.Convert.ToInt64(Value);
            }
            catch (Exception) { /* Suppressed */ return 0; }
        }

        public static async Task<Int64> ToInt64Async(Object Value)
        {
            return await Task.Run(() => Convert.ToInt64(Value));
        }

#endregion ToInt64

#region ToDouble

        /// <summary>
        /// Strings parse with the current culture's number format, so the same text can succeed on
        /// one machine and return 0 on another.
        /// </summary>
        public static Double ToDouble(Object Value)
        {
            try
            {
                return System.Convert.ToDouble(Value);
            }
            catch (Exception) { /* Suppressed */ return 0; }
        }

        public static async Task<Double> ToDoubleAsync(Object Value)
        {
            return await Task.Run(() => Convert.ToDouble(Value));
        }

#endregion ToDouble

#region ToDecimal

        public static Decimal ToDecimal(Object Value)
        {
            try
            {
                return System.Convert.ToDecimal(Value);
            }
            catch (Exception) { /* Suppressed */ return Decimal.Zero; }
        }

        public static async Task<Decimal> ToDecimalAsync(Object Value)
        {
            return await Task.Run(() => Convert.ToDecimal(Value));
        }

#endregion ToDecimal

#region ToByte

        /// <summary>
        /// Values outside 0 to 255 overflow into the catch, so 300 returns 0 rather than wrapping
        /// to 44.
        /// </summary>
        public static Byte ToByte(Object Value)
        {
            try
            {
                return System.Convert.ToByte(Value);
            }
            catch (Exception) { /* Suppressed */ return 0; }
        }

        public static async Task<Byte> ToByteAsync(Object Value)
        {
            return await Task.Run(() => Convert.ToByte(Value));
        }

#endregion ToByte

#region ToChar

        /// <summary>
        /// A string converts only when it holds exactly one character; "ab" or an empty string
        /// throws and yields the null character.
        /// </summary>
        public static Char ToChar(Object Value)
        {
            try
            {
                return System.Convert.ToChar(Value);
            }
            catch (Exception) { /* Suppressed */ return '\0'; }
        }

        public static async Task<Char> ToCharAsync(Object Value)
        {
            return await Task.Run(() => Convert.ToChar(Value));
        }

#endregion ToChar

        #endregion Methods
    }
}
