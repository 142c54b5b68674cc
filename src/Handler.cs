/*
 * Uses reflection to collect the public classes from loaded assemblies whose simple names match
 * the given strings. For each requested name it scans every assembly in the current AppDomain,
 * compares the names case-insensitively and skips four model types listed by full name. The Async
 * variant only runs this on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.galnotia.sw.core.system
{
	public class Handler : BaseClass
	{
		#region Constructors and destructors

		//
		// *************************
		// ** Class constructors  **
		// *************************
		//

		public Handler()
		{
			// Default constructor
			try
			{
			}
			catch (Exception) { /* Suppressed */ }
		}

		#endregion Constructors and destructors

		#region Methods

#region GetTypesByNamespaces
		public static IList<Type> GetTypesByNamespaces(IList<String> Namespaces)
		{
			try
			{
				// A null or empty list, or a GetTypes failure such as a type that cannot load,
				// ends in the catch and returns null rather than a partial list.
				if (Namespaces == null)
					throw new Exception("No IList<String> representing namespaces submited");
				if (Namespaces.Count == 0)
					throw new Exception("No IList<String> representing namespaces submited");
				IList<Type> types = new List<Type>();
				foreach (String @namespace in Namespaces)
				{
					foreach (System.Reflection.Assembly item in AppDomain.CurrentDomain.GetAssemblies())
					{
						// The match is against the assembly's simple name, not a type's namespace,
						// and only assemblies already loaded at call time are seen; repeating a
						// name in the list adds its types twice.
						if (item.GetName().Name.ToLower() == @namespace.ToLower())
						{
							foreach (Type child in item.GetTypes())
							{
								if (child.IsPublic && child.IsClass)
								{
									if (
											child.FullName != "com.galnotia.sw.model.system.api.Data" &&
											child.FullName != "com.galnotia.sw.model.system.api.Responce" &&
											child.FullName != "com.galnotia.sw.model.system.api.Header" &&
											child.FullName != "com.galnotia.sw.model.system.api.Message"
									   )
									{
										types.Add(child);
									}
								}
							}
						}
					}
				}
				return types;
			}
			catch (Exception) { /* Suppressed */ return null; }
		}

		public static Task<IList<Type>> GetTypesByNamespacesAsync(IList<String> Namespaces)
		{
			return Task.Run(() => Handler.GetTypesByNamespaces(Namespaces));
		}
#endregion GetTypesByNamespaces

		#endregion Methods

		#region Members

		#endregion Members
	}
}
