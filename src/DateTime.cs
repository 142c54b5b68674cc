/*
 * Produces compact timestamp strings with no separators for the current moment, in UTC by default
 * or in local time when IsLocalTime is true. Each method reads the clock once and then appends the
 * fields from largest to smallest, padding month, day, hour, minute and second to two digits and
 * milliseconds to three. The work runs on the thread pool via Task.Run, and any exception yields
 * an empty string.
 */
using System;
using System.Threading.Tasks;

namespace com.galnotia.sw.core.system
{
	/// <summary>
	/// The class name hides System.DateTime in this namespace, so the framework clock and struct
	/// are reached through the System prefix.
	/// </summary>
	public class DateTime : BaseClass
	{
#region YyyyMmDdHhMmSsMmm

		public static async Task<String> YyyyMmDdHhMmSsMmm(Boolean IsLocalTime = false)
		{
			return await Task.Run(() =>
			{
				try
				{
					// One captured value keeps every field from the same instant; separate clock
					// reads could straddle a second or minute boundary and mix two timestamps.
					var date = IsLocalTime ? System.DateTime.Now : System.DateTime.UtcNow;
					// The year is not padded, so years below 1000 give a shorter string and shift
					// the positions of all later fields.
					var value = date.Year.ToString();
					// Each field below 10 gets a leading zero, so month 3 becomes "03" and every
					// later field keeps a two-digit width.
					value += date.Month < 10 ? "0" + date.Month.ToString() : date.Month.ToString();
					value += date.Day < 10 ? "0" + date.Day.ToString() : date.Day.ToString();
					value += date.Hour < 10 ? "0" + date.Hour.ToString() : date.Hour.ToString();
					value += date.Minute < 10 ? "0" + date.Minute.ToString() : date.Minute.ToString();
					value += date.Second < 10 ? "0" + date.Second.ToString() : date.Second.ToString();
					// D3 pads milliseconds to three digits, so 45 ms becomes "045".
					value += date.Millisecond.ToString("D3");
					return value;
				} 
				catch(Exception) { /* Suppressed */ return String.Empty; }
			});
		}

#endregion YyyyMmDdHhMmSsMmm

#region YyyyMmDdHhMmSs

		/// <summary>
		/// Same layout as YyyyMmDdHhMmSsMmm without the milliseconds, giving fourteen characters
		/// for a four-digit year.
		/// </summary>
		public static async Task<String> YyyyMmDdHhMmSs(Boolean IsLocalTime = false)
		{
			return await Task.Run(() =>
			{
				try
				{
					var date = IsLocalTime ? System.DateTime.Now : System.DateTime.UtcNow;
					var value = date.Year.ToString();
					value += date.Month < 10 ? "0" + date.Month.ToString() : date.Month.ToString();
					value += date.Day < 10 ? "0" + date.Day.ToString() : date.Day.ToString();
					value += date.Hour < 10 ? "0" + date.Hour.ToString() : date.Hour.ToString();
					value += date.Minute < 10 ? "0" + date.Minute.ToString() : date.Minute.ToString();
					value += date.Second < 10 ? "0" + date.Second.ToString() : date.Second.ToString();
					return value;
				}
				catch (Exception) { /* Suppressed */ return String.Empty; }
			});
		}

#endregion YyyyMmDdHhMmSs

#region YyyyMmDdHhMm

		/// <summary>
		/// Twelve characters for a four-digit year: year, month, day, hour and minute.
		/// </summary>
		public static async Task<String> YyyyMmDdHhMm(Boolean IsLocalTime = false)
		{
			return await Task.Run(() =>
			{
				try
				{
					var date = IsLocalTime ? System.DateTime.Now : System.DateTime.UtcNow;
					var value = date.Year.ToString();
					value += date.Month < 10 ? "0" + date.Month.ToString() : date.Month.ToString();
					value += date.Day < 10 ? "0" + date.Day.ToString() : date.Day.ToString();
					value += date.Hour < 10 ? "0" + date.Hour.ToString() : date.Hour.ToString();
					value += date.Minute < 10 ? "0" + date.Minute.ToString() : date.Minute.ToString();
					return value;
				}
				catch (Exception) { /* Suppressed */ return String.Empty; }
			});
		}

#endregion YyyyMmDdHhMm

#region YyyyMmDd

		/// <summary>
		/// Date part only, eight characters for a four-digit year.
		/// </summary>
		public static async Task<String> YyyyMmDd(Boolean IsLocalTime = false)
		{
			return await Task.Run(() =>
			{
				try
				{
					var date = IsLocalTime ? System.DateTime.Now : System.DateTime.UtcNow;
					var value = date.Year.ToString();
					value += date.Month < 10 ? "0" + date.Month.ToString() : date.Month.ToString();
					value += date.Day < 10 ? "0" + date.Day.ToString() : date.Day.ToString();
					return value;
				}
				catch (Exception) { /* Suppressed */ return String.Empty; }
			});
		}

#endregion YyyyMmDd

#region HhMmSsMmm

		/// <summary>
		/// Time part only, nine characters: at 07:08:09.045 this returns "070809045".
		/// </summary>
		public static async Task<String> HhMmSsMmm(Boolean IsLocalTime = false)
		{
			return await Task.Run(() =>
			{
				try
				{
					var date = IsLocalTime ? System.DateTime.Now : System.DateTime.UtcNow;
					var value = date.Hour < 10 ? "0" + date.Hour.ToString() : date.Hour.ToString();
					value += date.Minute < 10 ? "0" + date.Minute.ToString() : date.Minute.ToString();
					value += date.Second < 10 ? "0" + date.Second.ToString() : date.Second.ToString();
					value += date.Millisecond.ToString("D3");
					return value;
				}
				catch (Exception) { /* Suppressed */ return String.Empty; }
			});
		}

#endregion HhMmSsMmm

#region HhMmSs

		/// <summary>
		/// Six characters, with the hour in 24-hour form because Hour ranges from 0 to 23.
		/// </summary>
		public static async Task<String> HhMmSs(Boolean IsLocalTime = false)
		{
			return await Task.Run(() =>
			{
				try
				{
					var date = IsLocalTime ? System.DateTime.Now : System.DateTime.UtcNow;
					var value = date.Hour < 10 ? "0" + date.Hour.ToString() : date.Hour.ToString();
					value += date.Minute < 10 ? "0" + date.Minute.ToString() : date.Minute.ToString();
					value += date.Second < 10 ? "0" + date.Second.ToString() : date.Second.ToString();
					return value;
				}
				catch (Exception) { /* Suppressed */ return String.Empty; }
			});
		}

#endregion HhMmSs

#region HhMm

		/// <summary>
		/// Four characters, for example "0708" at 07:08.
		/// </summary>
		public static async Task<String> HhMm(Boolean IsLocalTime = false)
		{
			return await Task.Run(() =>
			{
				try
				{
					var date = IsLocalTime ? System.DateTime.Now : System.DateTime.UtcNow;
					var value = date.Hour < 10 ? "0" + date.Hour.ToString() : date.Hour.ToString();
					value += date.Minute < 10 ? "0" + date.Minute.ToString() : date.Minute.ToString();
					return value;
				}
				catch (Exception) { /* Suppressed */ return String.Empty; }
			});
		}

#endregion HhMm
	}
}
