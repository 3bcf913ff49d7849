using FullSerializer.Internal;
using System;
using System.Linq;
using UnityEngine;

namespace FullSerializer.Internal {
    /// <summary>
    /// Abstracts away reflection on various platforms.
    /// </summary>
    public static class fsReflectionUtility {
        /// <summary>
        /// Retrieves an interface type instantiated from within the given type, or null if it cannot be found.
        /// </summary>
        /// <param name="interfaceType">The most direct base interface type; if interface type is generic it must
        /// be the generic type definition (that is, typeof(IMyInterface&lt;&gt;), not IMyInterface&lt;someT&gt;))).</param>
        public static Type GetInterface(Type type, Type interfaceType) {
            // interface type may be generic or a concrete, non-generic type

            if (fsPortableReflection.Resolve(interfaceType)
                .IsGenericType && !fsPortableReflection.Resolve(interfaceType).IsGenericTypeDefinition) {
                // Only generic type definitions are allowed because the loop below compares them
                // with each interface's GetGenericTypeDefinition(); a constructed type such as
                // IList<int> would never match.
                throw new ArgumentException(
                    "GetInterface requires that if the interface type is generic, then it must be the generic type definition, not a specific generic type instantiation");
            }

            // go through each base type and find the most derived interface type
            while (type != null) {
                // The first match in GetInterfaces order is returned, checking the type itself
                // before any of its base types.
                var interfaces = type.GetInterfaces();
                foreach (var inter in interfaces) {
                    if (fsPortableReflection.Resolve(inter).IsGenericType) {
                        // A constructed interface matches its definition, so asking for
                        // typeof(IList<>) on a List<int> returns IList<int>.
                        if (interfaceType == inter.GetGenericTypeDefinition()) {
                            return inter;
                        }
                    }
                    else {
                        if (interfaceType == inter) {
                            return inter;
                        }
                    }
                }

                type = fsPortableReflection.Resolve(type).BaseType;
            }

            // Null when neither the type nor any base type implements the interface.
            return null;
        }
    }
}
