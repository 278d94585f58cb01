// Stand-in for the Autofac.Extras.CommonServiceLocator package (not served by any registry): a
// service locator that resolves from an Autofac container.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using CommonServiceLocator;

namespace Autofac.Extras.CommonServiceLocator
{
    public class AutofacServiceLocator : ServiceLocatorImplBase
    {
        private readonly IComponentContext _container;

        public AutofacServiceLocator(IComponentContext container)
        {
            _container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return key == null ? _container.Resolve(serviceType) : _container.ResolveNamed(key, serviceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            var all = (IEnumerable)_container.Resolve(typeof(IEnumerable<>).MakeGenericType(serviceType));
            return all.Cast<object>();
        }
    }
}
