// Stand-in for Prism's container contracts (Prism.Ioc): registrations and resolves that the
// application's container (Prism.Unity.Forms) carries out, and the pairing of a page with its
// view model for navigation.
using System;
using System.Collections.Generic;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry Register(Type from, Type to);
        IContainerRegistry Register(Type from, Type to, string name);
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);

        /// <summary>Resolves the type registered under the name (null: unnamed), with the given
        /// instances standing for the constructor parameters of their types.</summary>
        object Resolve(Type type, string name, params (Type Type, object Instance)[] parameters);
    }

    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
            => registry.Register(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
            => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance)
            => registry.RegisterInstance(typeof(T), instance);

        /// <summary>Makes the page reachable by navigation under the name (default: its class name).</summary>
        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
            => registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

        /// <summary>As above, and each page navigated to gets a new view model of TViewModel as its
        /// BindingContext.</summary>
        public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null)
        {
            ViewModels[typeof(TView)] = typeof(TViewModel);
            return registry.RegisterForNavigation<TView>(name);
        }

        internal static readonly Dictionary<Type, Type> ViewModels = new Dictionary<Type, Type>();
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider container) => (T)container.Resolve(typeof(T));
    }
}
