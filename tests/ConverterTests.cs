/*
 * Round-trips LINQ predicates through Converter's serializer and checks that each copy, once
 * compiled, answers like its original over a fixed set of people. The predicates cover captured
 * variables, nested lambdas on lists and queryables, null coalescing, enums, conditionals,
 * constructors and static fields, type tests and casts, and unary, checked, arithmetic and bitwise
 * operators, plus array length and indexing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using com.galnotia.sw.core.system.linq.expressions.expression;
using Xunit;

namespace com.galnotia.sw.core.tests
{
	public class ConverterTests
	{
		public enum Kind { A, B }

		public class Person
		{
			public Int32 Id { get; set; }
			public String Name { get; set; }
			public Int32 Age { get; set; }
			public Double? Score { get; set; }
			public Kind Kind { get; set; }
			public System.DateTime Born { get; set; }
			public List<String> Tags { get; set; }
			public Int32[] Codes { get; set; }
		}

		public class Manager : Person { }

		[Fact]
		public async Task Predicates_RoundTrip_AndAnswerAsTheOriginals()
		{
			// Prefix and Ids are locals captured by the second predicate, so that tree reads them
			// through a closure rather than as constants.
			String Prefix = "B";
			Int32[] Ids = { 1 };
			// In the arithmetic predicate 30 / 3 % 7 is 3, so Ann (30) gives 58 and fails while
			// Cid (45) gives 88 and passes. In the bitwise one & binds before ^ and ^ before |, so
			// it is (Age & 1) | 6, which equals 6 only for even ages.
			Expression<Func<Person, Boolean>>[] Predicates =
			{
				p => p.Age >= 18 && p.Name.StartsWith("A"),
				p => Ids.Contains(p.Id) || p.Name.StartsWith(Prefix),
				p => p.Tags.Any(t => t == "x"),
				p => p.Tags.AsQueryable().Any(t => t == "y"),
				p => (p.Score ?? 0) > 1.5,
				p => p.Kind == Kind.B,
				p => (p.Age > 30 ? "old" : "young") == "old",
				p => p.Born < new System.DateTime(2000, 1, 1) && p.Born < System.DateTime.MaxValue,
				p => new[] { 1, 2 }.Contains(p.Id),
				p => p is Manager,
				p => (p as Manager) != null,
				p => !(-p.Age > -20) && String.IsNullOrEmpty(p.Name) == false,
				p => checked((Int64)p.Age) * 2 + 1 - 30 / 3 % 7 > 60,
				p => ((p.Age & 1) | 2 ^ 4) == 6,
				p => p.Codes.Length > 1 && p.Codes[1] == 5,
			};
			// Score is null for Ann and set for the others, and only Cid is a Manager, so the
			// coalescing, is and as predicates each see both outcomes.
			Person[] People =
			{
				new Person { Id = 1, Name = "Ann", Age = 30, Kind = Kind.A, Born = new System.DateTime(1990, 5, 1), Tags = new List<String> { "x" }, Codes = new[] { 4, 5 } },
				new Person { Id = 2, Name = "Bob", Age = 12, Score = 2.0, Kind = Kind.B, Born = new System.DateTime(2005, 1, 1), Tags = new List<String>(), Codes = new[] { 1 } },
				new Manager { Id = 3, Name = "Cid", Age = 45, Score = 1.0, Kind = Kind.B, Born = new System.DateTime(1970, 1, 1), Tags = new List<String> { "y" }, Codes = new[] { 7, 8 } },
			};
			foreach (Expression<Func<Person, Boolean>> Predicate in Predicates)
			{
				Expression<Func<Person, Boolean>> Back = await Converter.DeserializeAsync<Person>(await Converter.SerializeAsync(Predicate));
				Func<Person, Boolean> Original = Predicate.Compile(), Copy = Back.Compile();
				// Comparing answers rather than trees lets a copy differ in shape as long as it
				// evaluates the same for every person.
				Assert.Equal(People.Select(Original), People.Select(Copy));
			}
		}
	}
}
