/*
 * Keeps one process-wide in-memory store that holds at most one object per type, reached through
 * the lazily created, thread-safe Keys singleton; Add and Get share one lock and key each entry by
 * the lower-cased full type name.
 */
using System;
using System.Diagnostics;
using Microsoft.Extensions.Caching.Memory;

namespace com.galnotia.sw.core.system
{
	public sealed class Cache : BaseClass
	{
		private static readonly Lazy<Cache> _keys = new Lazy<Cache>(() => new Cache(), true);
		private readonly IMemoryCache _cache;
		private readonly Object _lockObject = new Object();

		private Cache()
		{
			this._cache = new MemoryCache(new MemoryCacheOptions());
		}

		public static Cache Keys
		{
			get => Cache._keys.Value;
		}

		public void Add<T>(T data) where T : class
		{
			lock (this._lockObject)
			{
				// Lower-casing makes type names that differ only in case share one entry, and a
				// second Add for the same type replaces the first.
				String key = typeof(T).FullName.ToLowerInvariant();
				this._cache.Set(key, data);
			}
		}

		public T Get<T>() where T : class
		{
			lock (this._lockObject)
			{
				String key = typeof(T).FullName.ToLowerInvariant();
				return this._cache.Get<T>(key);
			}
		}

		public long PhysicalMemoryLimit()
		{
			lock (this._lockObject)
			{
				return Process.GetCurrentProcess().WorkingSet64;
			}
		}
	}
}
