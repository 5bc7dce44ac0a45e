// Stand-in for Prism.Unity.Forms: the Prism application whose container is the served Unity
// container.
using System;
using System.Linq;
using Prism.Ioc;
using Unity;
using Unity.Injection;
using Unity.Resolution;

namespace Prism.Unity
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication()
        {
        }

        protected PrismApplication(IPlatformInitializer platformInitializer) : base(platformInitializer)
        {
        }

        protected override IContainerExtension CreateContainerExtension() => new UnityContainerExtension();
    }

    public class UnityContainerExtension : IContainerExtension
    {
        public IUnityContainer Instance { get; } = new UnityContainer();

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.RegisterSingleton(from, to);
            return this;
        }

        public IContainerRegistry Register(Type from, Type to)
        {
            Instance.RegisterType(from, to);
            return this;
        }

        /// <summary>
        /// A page registered for navigation is made with its parameterless constructor where it
        /// has one (Unity would otherwise take NavigationPage(Page root) and give it a blank root).
        /// </summary>
        public IContainerRegistry Register(Type from, Type to, string name)
        {
            if (to.GetConstructor(Type.EmptyTypes) != null)
                Instance.RegisterType(from, to, name, new InjectionConstructor());
            else
                Instance.RegisterType(from, to, name);
            return this;
        }

        public object Resolve(Type type) => Instance.Resolve(type);

        public object Resolve(Type type, string name, params (Type Type, object Instance)[] parameters)
            => Instance.Resolve(type, name, parameters.Select(x => new DependencyOverride(x.Type, x.Instance)).ToArray());
    }
}
