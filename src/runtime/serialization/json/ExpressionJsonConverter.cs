/*
 * Converts LINQ expression trees to and from JSON as a Json.NET converter. Writing walks the tree
 * recursively and emits each node as an object holding NodeType and Type plus fields for that kind
 * of node. Methods, constructors, fields and properties are recorded by declaring type, name and
 * parameter type names. Parameters get numeric Ids from a list shared across one write. Reading
 * maps each Id to a single ParameterExpression, so every reference to a parameter resolves to the
 * same object, as Expression.Lambda and Compile require.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.galnotia.sw.core.system.runtime.serialization.json
{
	public class ExpressionJsonConverter : JsonConverter
	{
		#region Constructors and destructors

		//
		// *************************
		// ** Class constructors  **
		// *************************
		//

		public ExpressionJsonConverter(Assembly Assembly)
		{
			// Type names are looked up in this assembly first, then in the other loaded ones
			this._Assembly = Assembly;
		}

		#endregion Constructors and destructors

		#region Methods

#region JsonConverter

		/// <summary>
		/// Covers every Expression subtype, so Json.NET routes LambdaExpression and
		/// Expression&lt;TDelegate&gt; values here too.
		/// </summary>
		public override Boolean CanConvert(Type ObjectType)
		{
			return typeof(Expression).IsAssignableFrom(ObjectType);
		}

		public override void WriteJson(JsonWriter Writer, Object Value, JsonSerializer Serializer)
		{
			// Each top-level write starts a new list, so Ids only have meaning within one
			// serialized tree.
			this.Write((Expression)Value, new List<ParameterExpression>(), Serializer).WriteTo(Writer);
		}

		public override Object ReadJson(JsonReader Reader, Type ObjectType, Object ExistingValue, JsonSerializer Serializer)
		{
			if (Reader.TokenType == JsonToken.Null)
				return null;
			// Keeps date-like strings inside constants as plain strings until ToObject converts
			// them to the recorded Type.
			Reader.DateParseHandling = DateParseHandling.None;
			return this.Read(JObject.Load(Reader), new Dictionary<Int32, ParameterExpression>(), Serializer);
		}

#endregion JsonConverter

#region Write

		private JToken Write(Expression Node, IList<ParameterExpression> Parameters, JsonSerializer Serializer)
		{
			if (Node == null)
				return JValue.CreateNull();
			// Read parses NodeType back with Enum.Parse and resolves Type through ReadType, which
			// needs the full name.
			JObject Json = new JObject { ["NodeType"] = Node.NodeType.ToString(), ["Type"] = Node.Type.FullName };
			switch (Node)
			{
				case LambdaExpression Lambda:
					Json["Parameters"] = new JArray(Lambda.Parameters.Select(x => this.Write(x, Parameters, Serializer)));
					Json["Body"] = this.Write(Lambda.Body, Parameters, Serializer);
					break;
				case ParameterExpression Parameter:
					// Membership uses reference identity, so two distinct parameters that share a
					// name still get separate Ids. In p => p.Age >= 18, p is added once as Id 0,
					// and every later reference to p writes Id 0 again.
					if (Parameters.Contains(Parameter) == false)
						Parameters.Add(Parameter);
					Json["Name"] = Parameter.Name;
					Json["Id"] = Parameters.IndexOf(Parameter);
					break;
				case ConstantExpression Constant:
					// Only the value is stored; on read it is converted back to the node's
					// recorded Type, not to whatever Json.NET infers.
					Json["Value"] = Constant.Value == null ? JValue.CreateNull() : JToken.FromObject(Constant.Value, Serializer);
					break;
				case MemberExpression Member:
					// A static member has no target expression, so this writes JSON null and Read
					// passes null back to MakeMemberAccess.
					Json["Expression"] = this.Write(Member.Expression, Parameters, Serializer);
					Json["Member"] = this.Write(Member.Member);
					break;
				case UnaryExpression Unary:
					Json["Operand"] = this.Write(Unary.Operand, Parameters, Serializer);
					Json["Method"] = this.Write(Unary.Method);
					break;
				case BinaryExpression Binary:
					Json["Left"] = this.Write(Binary.Left, Parameters, Serializer);
					Json["Right"] = this.Write(Binary.Right, Parameters, Serializer);
					Json["IsLiftedToNull"] = Binary.IsLiftedToNull;
					Json["Method"] = this.Write(Binary.Method);
					// Conversion is a lambda and is written with the same parameter list, so its
					// Ids stay consistent with the rest of the tree.
					Json["Conversion"] = this.Write(Binary.Conversion, Parameters, Serializer);
					break;
				case MethodCallExpression Call:
					Json["Object"] = this.Write(Call.Object, Parameters, Serializer);
					Json["Method"] = this.Write(Call.Method);
					Json["Arguments"] = new JArray(Call.Arguments.Select(x => this.Write(x, Parameters, Serializer)));
					break;
				case ConditionalExpression Conditional:
					Json["Test"] = this.Write(Conditional.Test, Parameters, Serializer);
					Json["IfTrue"] = this.Write(Conditional.IfTrue, Parameters, Serializer);
					Json["IfFalse"] = this.Write(Conditional.IfFalse, Parameters, Serializer);
					break;
				// Only TypeIs is handled; a TypeEqual node falls through to the default case and
				// throws.
				case TypeBinaryExpression TypeBinary when Node.NodeType == ExpressionType.TypeIs:
					Json["Expression"] = this.Write(TypeBinary.Expression, Parameters, Serializer);
					Json["TypeOperand"] = TypeBinary.TypeOperand.FullName;
					break;
				case NewExpression New:
					// A value type created without arguments has a null Constructor, and Read
					// rebuilds it with Expression.New(Type).
					Json["Constructor"] = this.Write(New.Constructor);
					Json["Arguments"] = new JArray(New.Arguments.Select(x => this.Write(x, Parameters, Serializer)));
					break;
				case NewArrayExpression NewArray when Node.NodeType == ExpressionType.NewArrayInit:
					Json["Expressions"] = new JArray(NewArray.Expressions.Select(x => this.Write(x, Parameters, Serializer)));
					break;
				default:
					throw new NotSupportedException("Expression node " + Node.NodeType.ToString() + " is not supported");
			}
			return Json;
		}

		private JToken Write(MemberInfo Member)
		{
			if (Member == null)
				return JValue.CreateNull();
			JObject Json = new JObject { ["Type"] = Member.DeclaringType.FullName, ["Name"] = Member.Name };
			if (Member is MethodBase Method)
				Json["Parameters"] = new JArray(Method.GetParameters().Select(x => x.ParameterType.FullName));
			if (Member is MethodInfo Generic && Generic.IsGenericMethod)
				Json["Arguments"] = new JArray(Generic.GetGenericArguments().Select(x => x.FullName));
			return Json;
		}

#endregion Write

#region Read

		private Expression Read(JToken Json, IDictionary<Int32, ParameterExpression> Parameters, JsonSerializer Serializer)
		{
			if (Json == null || Json.Type == JTokenType.Null)
				return null;
			ExpressionType NodeType = (ExpressionType)Enum.Parse(typeof(ExpressionType), (String)Json["NodeType"]);
			Type Type = this.ReadType(Json["Type"]);
			switch (NodeType)
			{
				case ExpressionType.Lambda:
					// The Type is the delegate type, for example Func<Person, Boolean>. Body and
					// lambda parameters both resolve through the Id dictionary, so it does not
					// matter which of them is read first.
					return Expression.Lambda(Type, this.Read(Json["Body"], Parameters, Serializer), Json["Parameters"].Select(x => (ParameterExpression)this.Read(x, Parameters, Serializer)));
				case ExpressionType.Parameter:
					Int32 Id = (Int32)Json["Id"];
					// A ParameterExpression is created only on the first sight of an Id. Creating
					// a new one for each reference would leave the body using objects the lambda
					// does not declare, and compiling it would fail.
					if (Parameters.ContainsKey(Id) == false)
						Parameters[Id] = Expression.Parameter(Type, (String)Json["Name"]);
					return Parameters[Id];
				case ExpressionType.Constant:
					// A JSON null becomes a null constant of the recorded Type.
					return Expression.Constant(Json["Value"].ToObject(Type, Serializer), Type);
				case ExpressionType.MemberAccess:
					return Expression.MakeMemberAccess(this.Read(Json["Expression"], Parameters, Serializer), this.ReadMember(Json["Member"]));
				case ExpressionType.Call:
					return Expression.Call(this.Read(Json["Object"], Parameters, Serializer), (MethodInfo)this.ReadMember(Json["Method"]), Json["Arguments"].Select(x => this.Read(x, Parameters, Serializer)));
				case ExpressionType.Conditional:
					return Expression.Condition(this.Read(Json["Test"], Parameters, Serializer), this.Read(Json["IfTrue"], Parameters, Serializer), this.Read(Json["IfFalse"], Parameters, Serializer), Type);
				case ExpressionType.TypeIs:
					return Expression.TypeIs(this.Read(Json["Expression"], Parameters, Serializer), this.ReadType(Json["TypeOperand"]));
				case ExpressionType.New:
					if (Json["Constructor"].Type == JTokenType.Null)
						return Expression.New(Type);
					return Expression.New((ConstructorInfo)this.ReadMember(Json["Constructor"]), Json["Arguments"].Select(x => this.Read(x, Parameters, Serializer)));
				case ExpressionType.NewArrayInit:
					return Expression.NewArrayInit(Type.GetElementType(), Json["Expressions"].Select(x => this.Read(x, Parameters, Serializer)));
				default:
					// Every remaining node type was written either as a unary node (Operand key
					// present) or as a binary node (Left and Right). An absent Method or
					// Conversion reads back as null.
					if (Json["Operand"] != null)
						return Expression.MakeUnary(NodeType, this.Read(Json["Operand"], Parameters, Serializer), Type, (MethodInfo)this.ReadMember(Json["Method"]));
					return Expression.MakeBinary(NodeType, this.Read(Json["Left"], Parameters, Serializer), this.Read(Json["Right"], Parameters, Serializer), (Boolean)Json["IsLiftedToNull"], (MethodInfo)this.ReadMember(Json["Method"]), (LambdaExpression)this.Read(Json["Conversion"], Parameters, Serializer));
			}
		}

		/// <summary>
		/// A missing Parameters key marks a field or property; when it is present the member is a
		/// constructor or method.
		/// </summary>
		private MemberInfo ReadMember(JToken Json)
		{
			if (Json == null || Json.Type == JTokenType.Null)
				return null;
			Type Type = this.ReadType(Json["Type"]);
			String Name = (String)Json["Name"];
			if (Json["Parameters"] == null)
				return Type.GetMember(Name, MemberTypes.Field | MemberTypes.Property, ExpressionJsonConverter.Flags)[0];
			Type[] Parameters = Json["Parameters"].Select(x => this.ReadType(x)).ToArray();
			if (Name == ConstructorInfo.ConstructorName)
				return Type.GetConstructor(ExpressionJsonConverter.Flags, null, Parameters, null);
			// Non-generic methods carry no Arguments, so the empty array makes only methods with
			// zero generic parameters match.
			Type[] Arguments = (Json["Arguments"] ?? new JArray()).Select(x => this.ReadType(x)).ToArray();
			foreach (MethodInfo Method in Type.GetMethods(ExpressionJsonConverter.Flags))
			{
				if (Method.Name != Name || Method.GetGenericArguments().Length != Arguments.Length)
					continue;
				// The candidate is closed with the recorded type arguments, so its parameter types
				// can be compared with the closed names that were written.
				MethodInfo Candidate = Arguments.Length > 0 ? Method.MakeGenericMethod(Arguments) : Method;
				if (Candidate.GetParameters().Select(x => x.ParameterType).SequenceEqual(Parameters))
					return Candidate;
			}
			// Reached when no method matches name, generic arity and parameter types together.
			throw new MissingMethodException(Type.FullName, Name);
		}

		/// <summary>
		/// The constructor's assembly is searched first, then each loaded assembly in turn, keeping
		/// the first hit. Type.GetType with throwOnError set is the last resort, so a name nobody
		/// knows throws instead of returning null.
		/// </summary>
		private Type ReadType(JToken Json)
		{
			String Name = (String)Json;
			Type Result = this._Assembly.GetType(Name);
			foreach (Assembly Item in AppDomain.CurrentDomain.GetAssemblies())
				Result = Result ?? Item.GetType(Name);
			return Result ?? System.Type.GetType(Name, true);
		}

#endregion Read

		#endregion Methods

		#region Members

		/// <summary>
		/// Together these cover public and non-public, instance and static members declared
		/// directly on the recorded type.
		/// </summary>
		private const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

		private readonly Assembly _Assembly;

		#endregion Members
	}
}
