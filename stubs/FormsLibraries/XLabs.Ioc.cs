// Stand-in for XLabs.Ioc (XLabs.Core): Resolver, IResolver, IDependencyContainer, SimpleContainer.
using System;
using System.Collections.Generic;

namespace XLabs.Ioc
{
    public interface IResolver
    {
        T Resolve<T>() where T : class;
    }

    public interface IDependencyContainer
    {
        IDependencyContainer Register<T>(T instance) where T : class;
        IDependencyContainer Register<T>(Func<IResolver, T> func) where T : class;
        IDependencyContainer Register<T, TImpl>() where T : class where TImpl : class, T;
        IResolver GetResolver();
    }

    public static class Resolver
    {
        static IResolver resolver;

        public static bool IsSet => resolver != null;

        public static void SetResolver(IResolver r) => resolver = r;

        public static T Resolve<T>() where T : class
        {
            if (resolver == null) throw new InvalidOperationException("IResolver is not set");
            return resolver.Resolve<T>();
        }
    }

    public class SimpleContainer : IDependencyContainer, IResolver
    {
        readonly Dictionary<Type, Func<object>> services = new Dictionary<Type, Func<object>>();

        public IDependencyContainer Register<T>(T instance) where T : class
        {
            lock (services) services[typeof(T)] = () => instance;
            return this;
        }

        public IDependencyContainer Register<T>(Func<IResolver, T> func) where T : class
        {
            lock (services) services[typeof(T)] = () => func(this);
            return this;
        }

        public IDependencyContainer Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (services) services[typeof(T)] = () => Activator.CreateInstance<TImpl>();
            return this;
        }

        public IResolver GetResolver() => this;

        public T Resolve<T>() where T : class
        {
            Func<object> f;
            lock (services) services.TryGetValue(typeof(T), out f);
            return f == null ? null : (T)f();
        }
    }
}
