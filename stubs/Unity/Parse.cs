// Stand-in for the Parse SDK for Unity: no server is called, so a query fails and an object has no fields.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
    public class ParseException : Exception
    {
        public enum ErrorCode
        {
            ConnectionFailed = 100
        }

        public ParseException(ErrorCode code, string message) : base(message)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ParseClassNameAttribute : Attribute
    {
        public ParseClassNameAttribute(string className)
        {
        }
    }

    public class ParseObject
    {
        public string ObjectId { get; set; }

        public static void RegisterSubclass<T>() where T : ParseObject, new()
        {
        }

        public bool ContainsKey(string key) => false;

        public bool TryGetValue<T>(string key, out T result)
        {
            result = default(T);
            return false;
        }
    }

    public class ParseFile
    {
        public Uri Url { get; }
    }

    public class ParseQuery<T> where T : ParseObject
    {
        public ParseQuery(string className)
        {
        }

        public ParseQuery<T> WhereGreaterThan(string key, object value) => this;

        public Task<IEnumerable<T>> FindAsync() => Task.FromException<IEnumerable<T>>(new ParseException(ParseException.ErrorCode.ConnectionFailed, "No Parse server is reachable."));
    }

    public static class ParseExtensions
    {
        /// <summary>
        /// Returns the same task and does not change threads. In the Parse SDK, this makes the
        /// task's continuations run on Unity's main thread.
        /// </summary>
        public static Task<T> OnMainThread<T>(this Task<T> task) => task;
    }

    public class ParseInitializeBehaviour : MonoBehaviour
    {
        public string applicationID;
        public string dotnetKey;
        public string serverURL;
    }
}
