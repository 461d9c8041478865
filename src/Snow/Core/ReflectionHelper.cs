/*
 * Walks every type in every assembly loaded into the current domain and logs the T attributes
 * declared directly on each. Inherited attributes are not matched because the inherit argument is
 * false.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Snow.Core
{
    public class ReflectionHelper
    {
        public static IList<T> FindClassesWithAttribute<T>()
        {
            List<T> attrs = new List<T>();

            var assemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    object[] attributes = type.GetCustomAttributes(typeof(T), false);

                    if (attributes != null && attributes.Length > 0)
                    {
                        Log.v("Attribx Found: {0}", attributes);
                    }
                }
            }


            return attrs;
        }
    }
}
