/*
 * Adapts IDependencyRegistrationContainer to the process-wide SimpleIoc.Default container, so
 * registrations and lookups made through any instance of this class share one registry.
 */
using MELTAZA.LANLEBEX.Core;

using System;

namespace MELTAZA.LANLEBEX.Cockpit
{
    public class DependencyRegistrationContainer : IDependencyRegistrationContainer
    {
        public void Register<TInterface, TClass>() where TClass : class, TInterface where TInterface : class
        {
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<TInterface, TClass>();
        }

        public void Register<TClass>() where TClass : class
        {
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<TClass>();
        }
        
        /// <summary>
        /// SimpleIoc calls the factory to produce the instance instead of constructing TClass
        /// itself.
        /// </summary>
        public void Register<TClass>(Func<TClass> factory) where TClass : class
        {
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<TClass>(factory);
        }

        public bool IsRegistered<TInterface>()
        {
            return GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.IsRegistered<TInterface>();
        }

        public TInterface Resolve<TInterface>() where TInterface : class
        {
            // Returns the container's default instance for the type, so repeated calls yield the
            // same object.
            return GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<TInterface>();
        }
    }
}
