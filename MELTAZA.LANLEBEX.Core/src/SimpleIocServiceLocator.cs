using System;
using System.Collections.Generic;

using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;


namespace MELTAZA.LANLEBEX.Core
{
    /// <summary>
    /// Serves ServiceLocator.Current from a SimpleIoc container: the SimpleIoc of MvvmLightLibsStd10
    /// has the locator's methods but, unlike older MvvmLight builds, does not implement
    /// IServiceLocator itself.
    /// </summary>
    public sealed class SimpleIocServiceLocator : ServiceLocatorImplBase
    {
        private readonly SimpleIoc container;

        public SimpleIocServiceLocator(SimpleIoc container)
        {
            this.container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key) => container.GetInstance(serviceType, key);

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => container.GetAllInstances(serviceType);
    }
}
