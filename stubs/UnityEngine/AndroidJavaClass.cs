// Stands in for Unity's engine (AndroidJavaClass): the plainest working stand-in. The "Java" class is
// the C# class of the same full name in the loaded assemblies (e.g. com.unitybridge.android.Bridge in
// stubs/Bridge); its public static methods are called by name. A missing class or method throws.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        private readonly Type type;

        public AndroidJavaClass(string className)
        {
            type = Engine.FindType(className, null);
            if (type == null)
                throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            var result = Invoke(methodName, args);
            return result == null ? default(T) : (T)Convert.ChangeType(result, typeof(T));
        }

        private object Invoke(string methodName, object[] args)
        {
            foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                var parameters = method.GetParameters();
                if (method.Name != methodName || parameters.Length != args.Length)
                    continue;
                var values = new object[args.Length];
                for (var i = 0; i < args.Length; i++)
                {
                    var parameterType = parameters[i].ParameterType;
                    values[i] = args[i] == null || parameterType.IsInstanceOfType(args[i])
                        ? args[i]
                        : Convert.ChangeType(args[i], parameterType);
                }
                try
                {
                    return method.Invoke(null, values);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }
            throw new MissingMethodException(type.FullName, methodName);
        }
    }
}
