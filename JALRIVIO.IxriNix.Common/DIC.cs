using System;
using System.Collections.Generic;

namespace JALRIVIO.IxriNix.Common
{
    /// <summary>
    /// A damn simple 
    /// dependency injection container.
    /// Do not use it as reference when you learn your first DI library.
    /// </summary>
    public static class DIC
    {
        /// <summary>
        /// Resolves the type passed by T generic qualifier. Uses the behavior which specified for the type.
        /// </summary>
        /// <typeparam name="T">The type to resolve object for. The object type must be registered via Register methods</typeparam>
        /// <returns> Returns the object of the type T.</returns>
        public static T Resolve<T>()
        {
            return (T)GetService(typeof(T));
        }

        /// <summary>
        /// Registers an existing object as the implementation of a given type. Object will be injected when the type is Resolved.
        /// </summary>
        /// <param name="type">The type to resolve</param>
        /// <param name="service">The object which must be injected when the type is resolved</param>
        public static void Inject(Type type, object service)
        {
            _container[type] = service;
        }

        /// <summary>
        /// Resolves the object for the type.
        /// </summary>
        /// <param name="type">The type to resolve</param>
        /// <returns>Returns the specified service</returns>
        private static object GetService(Type type)
        {
            object service;
            _container.TryGetValue(type, out service);
            return service;
        }
        
        
        private static Dictionary<Type, object> _container = new Dictionary<Type, object>();
    }
}
