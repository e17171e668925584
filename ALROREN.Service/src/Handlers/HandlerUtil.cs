/*
 * Turns a service configuration element into a handler according to its Type string. Default,
 * Norretec and Welvavel map to fixed handler classes. Custom and the other .Custom types load
 * ALROREN.Service.dll and create the class named by the element's Class, passing the element to
 * its constructor.
 */
using ALROREN.Service.Configurations;
using System;
using System.Reflection;
using ALROREN.Service.Handlers.Customs.Welvavel;

namespace ALROREN.Service.Handlers
{
    public static class HandlerUtil
    {
        public static IHandler CreateHandler(ServiceItemElement element)
        {
            var handlerType = element.Type;

            IHandler handler = null;
            // Matching is exact and case-sensitive, and a Type that matches none of the checks
            // returns null.
            if (handlerType == "Default")
            {
                handler = new DefaultHandler(element);
            }

            if (handlerType == "Custom")
            {
                // The assembly is loaded from a relative file name, so it is resolved against the
                // process's current directory.
                var assembly = Assembly.LoadFrom("ALROREN.Service.dll");
                var className = element.Class;
                // ignoreCase is false, so Class must be the exact full type name. If the type is
                // not found the result is null, and a type that does not implement IHandler also
                // gives null through the as cast.
                object ect = assembly.CreateInstance(className, false, BindingFlags.Default, null, new object[] { element }, null, null);
                handler = ect as IHandler;
            }

            if (handlerType == "Norretec")
            {
                handler = new NorretecDefaultHandler(element);
            }

            if (handlerType == "Norretec.Custom")
            {
                var assembly = Assembly.LoadFrom("ALROREN.Service.dll");
                var className = element.Class;
                object ect = assembly.CreateInstance(className, false, BindingFlags.Default, null, new object[] { element }, null, null);
                handler = ect as IHandler;
            }

            if (handlerType == "Pellavan.Custom")
            {
                var assembly = Assembly.LoadFrom("ALROREN.Service.dll");
                var className = element.Class;
                object ect = assembly.CreateInstance(className, false, BindingFlags.Default, null, new object[] { element }, null, null);
                handler = ect as IHandler;
            }

            //Upark定制化开发
            if (handlerType == "Eltaro.Custom")
            {
                var assembly = Assembly.LoadFrom("ALROREN.Service.dll");
                var className = element.Class;
                object ect = assembly.CreateInstance(className, false, BindingFlags.Default, null, new object[] { element }, null, null);
                handler = ect as IHandler;
            }

            if (handlerType == "Lormeto.Custom")
            {
                var assembly = Assembly.LoadFrom("ALROREN.Service.dll");
                var className = element.Class;
                object ect = assembly.CreateInstance(className, false, BindingFlags.Default, null, new object[] { element }, null, null);
                handler = ect as IHandler;
            }

            if (handlerType == "Welvavel")
            {
                handler = new WelvavelDefaultHandler(element);
            }

            return handler;
        }
    }
}
