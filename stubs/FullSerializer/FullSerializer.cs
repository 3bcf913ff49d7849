// Stand-in for the FullSerializer library (fsSerializer, fsIgnore, fsPortableReflection); the game
// serializes with Newtonsoft.Json and only keeps an fsSerializer instance. fsReflectionUtility.cs is
// the library's own file and stays in src/.
using System;

namespace FullSerializer
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class fsIgnoreAttribute : Attribute
    {
    }

    public class fsSerializer
    {
    }
}

namespace FullSerializer.Internal
{
    public static class fsPortableReflection
    {
        public static Type Resolve(Type type)
        {
            return type;
        }
    }
}
