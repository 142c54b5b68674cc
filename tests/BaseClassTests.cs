/*
 * Checks BaseClass's JSON helpers and its ping: an object survives a round trip through text or
 * bytes, and null, empty or unparsable input gives an empty string, null or the type's default
 * instead of an exception.
 */
using System;
using System.Threading.Tasks;
using com.galnotia.sw.core;
using Xunit;

namespace com.galnotia.sw.core.tests
{
	public class Person
	{
		public String Name { get; set; }
		public Int32 Age { get; set; }
	}

	public class BaseClassTests
	{
		[Fact]
		public async Task Json_RoundTripsAnObject_AndAnswersNeutrallyOnNoInput()
		{
			String Json = BaseClass.Serialize(new Person { Name = "Ann", Age = 30 });
			// Serialized text is indented by two spaces and breaks lines with the platform's
			// newline, so the expected fragment is built from System.Environment.NewLine.
			Assert.Contains(System.Environment.NewLine + "  \"Name\": \"Ann\"", Json);
			Person Back = await BaseClass.DeserializeGenericsAsync<Person>(await BaseClass.SerializeAllBytesAsync(new Person { Name = "Ann", Age = 30 }));
			Assert.Equal("Ann", Back.Name);
			Assert.Equal(30, Back.Age);
			Assert.Equal("Ann", ((Person)BaseClass.Deserialize(Json, typeof(Person))).Name);

			Assert.Equal(String.Empty, BaseClass.Serialize<Person>(null));
			Assert.Null(BaseClass.DeserializeGenerics<Person>(String.Empty));
			Assert.Null(BaseClass.Deserialize((String)null));
			Assert.Equal(0, BaseClass.DeserializeGenerics<Int32>("not json"));
		}

		[Fact]
		public async Task PingAsync_AnswersTheCurrentUtcTicks()
		{
			Int64 Before = System.DateTime.UtcNow.Ticks;
			Int64 Ticks = await BaseClass.PingAsync();
			// Reading the clock before and after the call bounds the answer to UTC ticks taken
			// during the call.
			Assert.InRange(Ticks, Before, System.DateTime.UtcNow.Ticks);
		}
	}
}
