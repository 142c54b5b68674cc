/*
 * Turns predicate expressions of type Expression<Func<T, bool>> into JSON text and back with
 * Newtonsoft.Json, running each direction on a worker thread through Task.Run. Both directions
 * take their settings from GetDefaultSettings, which adds an ExpressionJsonConverter built from
 * the assembly that declares T. Serialization writes with TypeNameHandling.Objects, while
 * deserialization reads with type names turned off.
 */
using com.galnotia.sw.core.system.runtime.serialization.json;
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace com.galnotia.sw.core.system.linq.expressions.expression
{
    public class Converter
    {
        public Converter() { }

        public static async Task<string> SerializeAsync<T>(Expression<Func<T, bool>> Expression)
        {
            return await Task.Run(async () =>
            {
                return JsonConvert.SerializeObject(Expression, await GetDefaultSettings<T>());
            });
        }

        public static async Task<Expression<Func<T, bool>>> DeserializeAsync<T>(string SerializedData)
        {
            return await Task.Run(async () =>
            {
                JsonSerializerSettings settings = await GetDefaultSettings<T>();
                // GetDefaultSettings returns a new settings object on every call, so switching
                // type names off here changes only this read and not later serialization.
                settings.TypeNameHandling = TypeNameHandling.None;

                return JsonConvert.DeserializeObject<Expression<Func<T, bool>>>(SerializedData, settings);
            });
        }

        private static async Task<JsonSerializerSettings> GetDefaultSettings<T>()
        {
            return await Task.Run(() =>
            {
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Objects
                };
                settings.Converters.Add(new ExpressionJsonConverter(Assembly.GetAssembly(typeof(T))));

                return settings;
            });
        }
    }
}
