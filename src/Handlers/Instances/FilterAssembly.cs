using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Filter.Handlers.Instances
{
    class FilterAssembly
    {
        /// <summary>
        /// Each static method of this assembly marked with T, once for each such attribute it carries.
        /// </summary>
        public static IEnumerable<(T PacketAttribute, MethodInfo MethodInfo)> FindHandlers<T>() where T : PacketHandlerAttribute
        {
            return from Type in typeof(FilterAssembly).Assembly.GetTypes()
                   from Method in Type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                   from Attribute in Method.GetCustomAttributes<T>()
                   select (Attribute, Method);
        }
    }
}
