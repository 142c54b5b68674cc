/*
 * Runs a short demonstration with two sample people: a Person goes to Entity.Write under the key
 * "ann" and one is read back with Entity.Read; a lambda predicate goes through Converter to a
 * string and back, is compiled and applied to each person; and Soap.GetBody is given a small SOAP
 * envelope. Each result is printed to the console.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using com.galnotia.sw.core.system.io;
using com.galnotia.sw.core.system.linq.expressions.expression;
using com.galnotia.sw.core.system.net;

namespace com.galnotia.sw.core.example
{
	public class Person
	{
		public String Name { get; set; }
		public Int32 Age { get; set; }
	}

	public static class Program
	{
		public static async Task Main()
		{
			Person[] People = { new Person { Name = "Ann", Age = 30 }, new Person { Name = "Bob", Age = 12 } };

			Entity.Write(People[0], "ann");
			Person Back = Entity.Read<Person>("ann");
			Console.WriteLine("Entity read back: " + Back.Name + ", " + Back.Age);

			// If the round trip keeps the lambda intact, Ann (30, name starts with "A") answers
			// True and Bob (12) answers False.
			String Json = await Converter.SerializeAsync<Person>(p => p.Age >= 18 && p.Name.StartsWith("A"));
			Func<Person, Boolean> Predicate = (await Converter.DeserializeAsync<Person>(Json)).Compile();
			Console.WriteLine("Predicate answers: " + String.Join(", ", People.Select(p => p.Name + "=" + Predicate(p))));

			Byte[] Message = System.Text.Encoding.UTF8.GetBytes("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><Hello>world</Hello></soap:Body></soap:Envelope>");
			Console.WriteLine("SOAP body: " + System.Text.Encoding.UTF8.GetString(Soap.GetBody(Message)));
		}
	}
}
