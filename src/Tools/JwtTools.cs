/*
 * Issues and reads HMAC-SHA256 signed JWTs whose claims travel as a string-keyed dictionary.
 * Encode stamps a local-time "timeout" one day ahead into the payload. Decode verifies the
 * signature, enforces that timeout itself and strips it before returning the claims. Both methods
 * fall back to the shared static Key when no key is passed, so a token must be decoded with the
 * same key that encoded it.
 */
using JWT;
using JWT.Algorithms;
using JWT.Exceptions;
using JWT.Serializers;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace VueWebApi.Tools
{
    /// <summary>
    /// JwtTools
    /// </summary>
    public  class JwtTools
    {
        public static string Key { get; set; } = "YOUR_JWT_SECRET_KEY";

        /// <summary>
        /// Encodes the specified pay load.
        /// </summary>
        /// <param name="payLoad">The pay load.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public static string Encode(Dictionary<string, object> payLoad, string key = null)
        {
            if (string.IsNullOrEmpty(key))
            {
                key = Key;
            }

            IJwtAlgorithm algorithm = new HMACSHA256Algorithm();

            IJsonSerializer serializer = new JsonNetSerializer();

            IBase64UrlEncoder urlEncoder = new JwtBase64UrlEncoder();

            IJwtEncoder encoder = new JwtEncoder(algorithm, serializer, urlEncoder);
                // Adds to the caller's own dictionary, so Dictionary.Add throws if the payload
                // already holds a "timeout" entry, such as when the same dictionary is encoded
                // twice. Example: encoding at 10:00 stores a timeout of 10:00 the next day.
                payLoad.Add("timeout",DateTime.Now.AddDays(1));//用户一天内登录不要重新验证
            var token = encoder.Encode(payLoad, key);

            return token;
        }



        /// <summary>
        /// Decodes the specified jwtstr.
        /// </summary>
        /// <param name="jwtstr">The jwtstr.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        /// <exception cref="System.Exception">Jwt已过期,请重新登录</exception>
        public static Dictionary<string, object> Decode(string jwtstr, string key = null)
        {
            if (string.IsNullOrEmpty(key))
            {
                key = Key;
            }
            try
            {
                IJsonSerializer serializer = new JsonNetSerializer();
                IDateTimeProvider provider = new UtcDateTimeProvider();
                IJwtValidator validator = new JwtValidator(serializer, provider);
                IBase64UrlEncoder urlEncoder = new JwtBase64UrlEncoder();
                IJwtAlgorithm algorithm = new HMACSHA256Algorithm();

                IJwtDecoder decoder = new JwtDecoder(serializer, validator, urlEncoder, algorithm);
                // With verify set to true, a token signed with another key or altered after
                // signing fails here, before any claim is read.
                var json = decoder.Decode(jwtstr, key, verify: true);
               
                var returnResult = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
               
                // Json.NET parses the ISO date string back into a DateTime, which makes this cast
                // work. With a 10:00 next-day timeout, a decode at 10:01 that day throws. A token
                // lacking "timeout" throws KeyNotFoundException instead.
                if ((DateTime)returnResult["timeout"] < (DateTime.Now))
                    throw new Exception("Jwt已过期,请重新登录");
                returnResult.Remove("timeout");
                return returnResult;
            }
            catch (TokenExpiredException)
            {
                // Library expiry and signature errors are rethrown unchanged, as are all other
                // exceptions.
                throw;
            }
            catch (SignatureVerificationException)
            {
                throw;
            }
        }
    }
}
