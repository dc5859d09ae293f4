/*
 * Resolves from the Autofac scope. Get, GetView and GetViewModel all resolve T in the same way, so
 * the three names only mark intent at call sites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Valsanix.Report.UI.Views.Wizard;

namespace Valsanix.Report.UI.Services
{
    /// <summary>
    /// Registered as a single instance, so the scope it is given is the application's container.
    /// </summary>
    internal class IocService : IIocService
    {
        private readonly ILifetimeScope _scope;

        public IocService(ILifetimeScope scope)
        {
            _scope = scope;
        }

        public T Get<T>()
        {
            return _scope.Resolve<T>();
        }

        public T GetView<T>()
        {
            return _scope.Resolve<T>();
        }

        public T GetViewModel<T>()
        {
            return _scope.Resolve<T>();
        }

        public Dictionary<int, Func<IWizardPage>> GetWizardPages()
        {
            // Autofac supplies one factory for each IWizardPage registration, in registration
            // order. With pages A, B and C registered, the result is {1: A, 2: B, 3: C}.
            return _scope.Resolve<IEnumerable<Func<IWizardPage>>>()
                .Select((page, index) => new { Key = index + 1, page })
                .ToDictionary(p => p.Key, p => p.page);
        }
    }
}
