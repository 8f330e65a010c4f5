/*
 * String helpers used by the network classes for hashing, matching and parsing dispatcher replies.
 */
using System;
using System.Text;
using Newtonsoft.Json;

namespace BraroNia.Network
{
    static class StringExtensions
    {
        public static string GetMD5ChecksumHex(this string toHash)
        {
            var md5 = System.Security.Cryptography.MD5.Create();
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(toHash));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "x2" writes each byte as two lowercase hex digits, so the 16-byte hash becomes
                // 32 characters.
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            // An empty toCheck always matches, because IndexOf returns 0.
            return source.IndexOf(toCheck, comp) >= 0;
        }

        public static int ToInt32(this string source) {
            // A null source gives 0, while non-numeric text throws FormatException.
            return Convert.ToInt32(source);
        }

        public static T JsonConvertTo<T>(this string source)
        {
            return JsonConvert.DeserializeObject<T>(source);
        }

        public static Guid ToGuid(this string source)
        {
            // Throws FormatException when the reply is not a Guid, for example when extra quotes
            // or whitespace are not accepted by Guid.Parse.
            return Guid.Parse(source);
        }
    }
}
