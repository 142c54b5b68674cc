/*
 * Base type for the system classes: every instance registers a Syncfusion license at construction
 * and gets a Dispose pattern, and the type also offers static JSON helpers built on
 * Newtonsoft.Json. Serialize writes indented JSON and SerializeAllBytes encodes that text as
 * UTF-8, while the Deserialize overloads decode UTF-8 bytes back to text and parse it generically,
 * untyped or into a runtime Type. The helpers swallow exceptions and return an empty string,
 * default(T) or null, and each Async form runs its synchronous twin on the thread pool.
 */
using System;
using System.Threading.Tasks;
using com.galnotia.sw.core.system;
using Newtonsoft.Json;
using Syncfusion.Licensing;

namespace com.galnotia.sw.core
{
	public class BaseClass : IDisposable
	{
		#region Constructors and destructors

		//
		// *************************
		// ** Class constructors  **
		// *************************
		//

		public BaseClass()
		{
			// Default constructor
			try
			{
				// Runs on every construction of any derived instance, and any failure is swallowed
				// so construction never fails at this step.
				SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
			}
			catch (Exception) { /* Suppressed */ }
		}

		/// <summary>
		/// The finalizer and Dispose both go through Dispose(Boolean), and the _Disposed flag makes
		/// its body run only once.
		/// </summary>
		~BaseClass()
		{
			Dispose(true);
		}

		#endregion Constructors and destructors

		#region Methods

#region Ping

		public static async Task<Int64> PingAsync()
		{
			// Returns the current UTC time as a count of 100-nanosecond ticks.
			return await Task.Run(() => System.DateTime.UtcNow.Ticks);
		}
		
#endregion Ping

#region Dispose

		protected virtual void Dispose(bool Disposing)
		{
			if (!this._Disposed)
			{
				if (Disposing)
				{
				}
				_Disposed = true;
			}
			// Runs on every call, so after an explicit Dispose the finalizer is not queued for
			// this object.
			GC.SuppressFinalize(this);
		}

		public void Dispose()
		{
			Dispose(true);
		}

#endregion Dispose		

#region Serialize

		public static String Serialize<T>(T Entity)
		{
			try
			{
				// A null entity falls through to the empty-string result, so SerializeAllBytes
				// then returns an empty array.
				if (Entity == null)
					throw new Exception("No object was supplied");
				return JsonConvert.SerializeObject(Entity, Formatting.Indented);
			}
			catch (Exception) { /* Suppressed */ return String.Empty; }
		}
		public static String Serialize(Object Entity)
		{
			// Passing T as Object still serializes the runtime type, because Newtonsoft inspects
			// the actual object's members.
			return BaseClass.Serialize<Object>(Entity);
		}

		public static Byte[] SerializeAllBytes<T>(T Entity)
		{
			return System.Text.Encoding.UTF8.GetBytes(BaseClass.Serialize<T>(Entity));
		}
		public static Byte[] SerializeAllBytes(Object Entity)
		{
			return BaseClass.SerializeAllBytes<Object>(Entity);
		}

		public static async Task<String> SerializeAsync<T>(T Entity)
		{
			return await Task.Run(() => BaseClass.Serialize<T>(Entity));
		}
		public static async Task<String> SerializeAsync(Object Entity)
		{
			return await Task.Run(() => BaseClass.Serialize<Object>(Entity));
		}

		public static async Task<Byte[]> SerializeAllBytesAsync<T>(T Entity)
		{
			return await Task.Run(() => BaseClass.SerializeAllBytes<T>(Entity));
		}
		public static async Task<Byte[]> SerializeAllBytesAsync(Object Entity)
		{
			return await Task.Run(() => BaseClass.SerializeAllBytes<Object>(Entity));
		}

#endregion Serialize

#region Deserialize

		public static T DeserializeGenerics<T>(String Json)
		{
			try
			{
				// Null, empty or malformed JSON all return default(T), so for a value type a
				// failed parse and a real 0 look the same.
				if (String.IsNullOrEmpty(Json))
					throw new Exception("No JSON string was supplied");
				return JsonConvert.DeserializeObject<T>(Json);
			}
			catch (Exception) { /* Suppressed */ return default(T); }
		}
		public static T DeserializeGenerics<T>(Byte[] Json)
		{
			return BaseClass.DeserializeGenerics<T>(System.Text.Encoding.UTF8.GetString(Json));
		}

		public static Object Deserialize(String Json)
		{
			try
			{
				if (String.IsNullOrEmpty(Json))
					throw new Exception("No JSON string was supplied");
				// Without a target type, Newtonsoft returns a JObject, a JArray or a primitive
				// value rather than a model instance.
				return JsonConvert.DeserializeObject(Json);
			}
			catch (Exception) { /* Suppressed */ return null; }
		}
		public static Object Deserialize(Byte[] Json)
		{
			return BaseClass.Deserialize(System.Text.Encoding.UTF8.GetString(Json));
		}

		public static Object Deserialize(String Json, Type Type)
		{
			try
			{
				if (String.IsNullOrEmpty(Json))
					throw new Exception("No JSON string was supplied");
				return JsonConvert.DeserializeObject(Json, Type);
			}
			catch (Exception) { /* Suppressed */ return null; }
		}
		public static Object Deserialize(Byte[] Json, Type Type)
		{
			return BaseClass.Deserialize(System.Text.Encoding.UTF8.GetString(Json), Type);
		}

		public static async Task<T> DeserializeGenericsAsync<T>(String Json)
		{
			return await Task.Run(() => BaseClass.DeserializeGenerics<T>(Json));
		}
		public static async Task<T> DeserializeGenericsAsync<T>(Byte[] Json)
		{
			return await Task.Run(() => BaseClass.DeserializeGenerics<T>(Json));
		}
		
		public static async Task<Object> DeserializeAsync(String Json)
		{
			return await Task.Run(() => BaseClass.Deserialize(Json));
		}
		public static async Task<Object> DeserializeAsync(Byte[] Json)
		{
			return await Task.Run(() => BaseClass.Deserialize(Json));
		}
		
		public static async Task<Object> DeserializeAsync(String Json, Type Type)
		{
			return await Task.Run(() => BaseClass.Deserialize(Json, Type));
		}
		public static async Task<Object> DeserializeAsync(Byte[] Json, Type Type)
		{
			return await Task.Run(() => BaseClass.Deserialize(Json, Type));
		}

#endregion Deserialize

		#endregion Methods

		#region Members

		/// <summary>
		/// Set by Dispose(Boolean) and never cleared.
		/// </summary>
		private Boolean _Disposed = false;

		#endregion Members
	}
}
