/*
 * Builds filesystem paths under the process's current working directory, which can differ from the
 * directory that holds the executable. The parameterless overload passes one empty segment, which
 * Path.Combine reduces to the working directory itself, and the Async overloads only run these
 * methods on the thread pool.
 */
using System;
using System.Threading.Tasks;

namespace com.galnotia.sw.core.system
{
	public class Environment : BaseClass
	{
		#region Constructors and destructors

		//
		// *************************
		// ** Class constructors  **
		// *************************
		//

		public Environment()
		{
			// Default constructor
			try
			{
			}
			catch (Exception) { /* Suppressed */ }
		}

		#endregion Constructors and destructors

		#region Methods

#region AppPath

		public static String AppPath()
		{
			return Environment.AppPath("");
		}
		/// <summary>
		/// Segments are joined in order, so ("data", "logs") gives the working directory plus
		/// data/logs; a rooted segment discards everything before it, and a null segment throws
		/// inside and returns an empty string.
		/// </summary>
		public static String AppPath(params String[] DirectoryNames)
		{
			try
			{
				if (DirectoryNames == null)
					return System.Environment.CurrentDirectory;
				if (DirectoryNames.Length == 0)
					return System.Environment.CurrentDirectory;
				return System.IO.Path.Combine(System.Environment.CurrentDirectory, System.IO.Path.Combine(DirectoryNames));
			}
			catch (Exception) { /* Suppressed */ return String.Empty; }
		}

		public static async Task<String> AppPathAsync()
		{
			return await Task.Run(() => Environment.AppPath());
		}
		public static async Task<String> AppPathAsync(params String[] DirectoryNames)
		{
			return await Task.Run(() => Environment.AppPath(DirectoryNames));
		}

#endregion AppPath

		#endregion Methods

		#region Members

		public static Guid GuidEmpty = Guid.Parse("{ABBE0099-9999-9999-9990-999999999999}");

		#endregion Members
	}
}
