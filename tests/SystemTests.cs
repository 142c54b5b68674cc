/*
 * Checks the system helpers: the cache keyed by type, the Convert functions that fall back to a
 * zero value, clock stamps of several lengths, the application path, and the lookup of public
 * types by namespace.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using com.galnotia.sw.core.system.net;
using Xunit;
using Core = com.galnotia.sw.core.system;

namespace com.galnotia.sw.core.tests
{
	public class SystemTests
	{
		[Fact]
		public void Cache_KeepsOneObjectPerType()
		{
			// The second Person replaces the first, and the String, under its own type, leaves it
			// alone.
			Core.Cache.Keys.Add(new Person { Name = "one" });
			Core.Cache.Keys.Add(new Person { Name = "two" });
			Core.Cache.Keys.Add("text");
			Assert.Equal("two", Core.Cache.Keys.Get<Person>().Name);
			Assert.Equal("text", Core.Cache.Keys.Get<String>());
			Assert.True(Core.Cache.Keys.PhysicalMemoryLimit() > 0);
		}

		[Fact]
		public async Task Convert_AnswersTheValue_OrANeutralOneOnBadInput()
		{
			Assert.Equal("12", Core.Convert.ToString(12));
			Assert.Equal(12, Core.Convert.ToInt32("12"));
			Assert.Equal(12L, await Core.Convert.ToInt64Async("12"));
			Assert.Equal(3.0, Core.Convert.ToDouble(3));
			Assert.Equal(2.5m, Core.Convert.ToDecimal(2.5));
			Assert.Equal((Byte)255, Core.Convert.ToByte(255));
			Assert.Equal('A', await Core.Convert.ToCharAsync(65));

			Assert.Equal(0, Core.Convert.ToInt32("x"));
			Assert.Equal(0L, Core.Convert.ToInt64(new Object()));
			Assert.Equal(0.0, await Core.Convert.ToDoubleAsync("x"));
			Assert.Equal(Decimal.Zero, Core.Convert.ToDecimal("x"));
			// 256 is past Byte's range and "ab" is not one character, so both give the zero value
			// instead of throwing.
			Assert.Equal((Byte)0, Core.Convert.ToByte(256));
			Assert.Equal('\0', Core.Convert.ToChar("ab"));
		}

		[Fact]
		public async Task DateTime_StampsTheClock()
		{
			// Each stamp must lie between the clock read before and after the call in the same
			// format, cut to the stamp's digits; Start 8 skips the yyyyMMdd date, so HhMmSs is
			// checked against characters 8 to 13. Plain string comparison works because every
			// field is zero-padded and ordered from largest to smallest.
			async Task Check(Func<Boolean, Task<String>> Stamp, Int32 Start, Int32 Length)
			{
				foreach (Boolean IsLocalTime in new[] { false, true })
				{
					String Before = (IsLocalTime ? System.DateTime.Now : System.DateTime.UtcNow).ToString("yyyyMMddHHmmssfff");
					String Value = await Stamp(IsLocalTime);
					String After = (IsLocalTime ? System.DateTime.Now : System.DateTime.UtcNow).ToString("yyyyMMddHHmmssfff");
					Assert.Equal(Length, Value.Length);
					Assert.InRange(Value, Before.Substring(Start, Length), After.Substring(Start, Length));
				}
			}
			await Check(Core.DateTime.YyyyMmDdHhMmSsMmm, 0, 17);
			await Check(Core.DateTime.YyyyMmDdHhMmSs, 0, 14);
			await Check(Core.DateTime.YyyyMmDdHhMm, 0, 12);
			await Check(Core.DateTime.YyyyMmDd, 0, 8);
			await Check(Core.DateTime.HhMmSsMmm, 8, 9);
			await Check(Core.DateTime.HhMmSs, 8, 6);
			await Check(Core.DateTime.HhMm, 8, 4);
		}

		[Fact]
		public async Task Environment_AppPath_IsUnderTheCurrentDirectory()
		{
			Assert.Equal(System.Environment.CurrentDirectory, Core.Environment.AppPath());
			Assert.Equal(System.IO.Path.Combine(System.Environment.CurrentDirectory, "logs", "today"), await Core.Environment.AppPathAsync("logs", "today"));
		}

		[Fact]
		public async Task Handler_FindsTheAssemblysPublicClasses()
		{
			// The namespace is given in a different case and still matches; the nested
			// SmtpAttachment is not returned.
			IList<Type> Types = await Core.Handler.GetTypesByNamespacesAsync(new[] { "COM.galnotia.sw.core" });
			Assert.Contains(typeof(BaseClass), Types);
			Assert.Contains(typeof(Smtp), Types);
			Assert.DoesNotContain(typeof(Smtp.SmtpAttachment), Types);
			// Null and empty namespace lists give null rather than an empty list.
			Assert.Null(Core.Handler.GetTypesByNamespaces(null));
			Assert.Null(Core.Handler.GetTypesByNamespaces(new List<String>()));
		}
	}
}
