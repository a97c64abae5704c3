using System;
using System.Reflection;

namespace Enterprise.Diagnostics
{
    /// <summary>
    /// Provides extension methods on MethodBase instances
    /// </summary>
    public static class MethodBaseExtensions
    {
        /// <summary>
        /// Retrieves the type a method is contained within
        /// </summary>
        /// <param name="method">MethodBase instance with reflection info</param>
        /// <returns>String type</returns>
        public static String GetMethodType(this MethodBase method)
        {
            // If there are any classes that inherit from another and don't contain
            // a particular function, such as those that inherit the default Dispose 
            // method, then we specifically want the declaring type.
            if (method.DeclaringType != null)
            {
                // DeclaringType is the type that declares the method, even when it was obtained
                // through a subclass.
                return method.DeclaringType.FullName;
            }
            else
            {
                // Throws NullReferenceException when both types are null, as with global module
                // methods; a null method also throws here, unlike GetMethodName.
                return method.ReflectedType.FullName;
            }
        }

        /// <summary>
        /// Retreives the method name
        /// </summary>
        /// <param name="method">MethodBase instance with reflection info</param>
        /// <returns>The method name with prentases if it's a function</returns>
        public static String GetMethodName(this MethodBase method)
        {
            if (method == null)
            {
                // A null method gives an empty name, so log formatting does not fail.
                return String.Empty;
            }

            string methodName = method.Name;
            // Constructors get "()" too, e.g. ".ctor()"; every other member type keeps its bare
            // name.
            if (method.MemberType == System.Reflection.MemberTypes.Method ||
                    method.MemberType == System.Reflection.MemberTypes.Constructor)
            {
                methodName += "()";
            }

            return methodName;
        }
    }
}
