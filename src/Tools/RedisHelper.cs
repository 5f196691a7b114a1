/*
 * Stores and reads JSON-serialised objects in Redis through one ConnectionMultiplexer, which all
 * instances share and which is created on first use.
 */
using Newtonsoft.Json;
using StackExchange.Redis;
using System;
using System.Configuration;

namespace VueWebApi.Tools
{
    /// <summary>
    /// Redis读写:值以JSON保存,地址取appSettings的RedisServer
    /// </summary>
    public class RedisHelper
    {
        /// <summary>
        /// Lazy connects once, thread-safely, on first access. If that connection attempt throws,
        /// Lazy caches the exception, and every later call rethrows it.
        /// </summary>
        private static readonly Lazy<ConnectionMultiplexer> connection = new Lazy<ConnectionMultiplexer>(
            () => ConnectionMultiplexer.Connect(ConfigurationManager.AppSettings["RedisServer"]));

        /// <summary>
        /// 登录信息保存时长(秒)
        /// </summary>
        public int secondsTimeOut = 60 * 60 * 24;

        public T Get<T>(string key, int db = 0)
        {
            RedisValue value = connection.Value.GetDatabase(db).StringGet(key);
            // A missing key gives default(T), which is null for classes.
            return value.IsNullOrEmpty ? default(T) : JsonConvert.DeserializeObject<T>(value);
        }

        public bool Set<T>(string key, T value, int secondsTimeOut, int db = 0)
        {
            return connection.Value.GetDatabase(db).StringSet(key, JsonConvert.SerializeObject(value), TimeSpan.FromSeconds(secondsTimeOut));
        }

        public bool Remove(string key, int db = 0)
        {
            return connection.Value.GetDatabase(db).KeyDelete(key);
        }
    }
}
