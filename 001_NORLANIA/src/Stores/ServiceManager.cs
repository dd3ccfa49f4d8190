/*
 * Maps each type to one registered object in a static dictionary shared by all instances.
 * Registering the same type twice throws, as does requesting an unregistered type, and
 * RegisterService(object) keys by the exact runtime type.
 */
using System;
using System.Collections.Generic;

namespace NORLANIA.Stores
{
    public class ServiceManager
    {
        private static Dictionary<Type, object> _serviceDictionary = new Dictionary<Type, object>();
        
        public void RegisterService(object service)
        {
            _serviceDictionary.Add(service.GetType(), service);
        }

        public void RegisterService(object service, Type type)
        {
            _serviceDictionary.Add(type, service);
        }

        public void UnregisterServiceOfType<T>()
        {
            _serviceDictionary.Remove(typeof(T));
        }

        public T RequestServiceOfType<T>()
        {
            return (T)_serviceDictionary[typeof(T)];
        }
    }
}
