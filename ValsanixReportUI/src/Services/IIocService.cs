using System;
using System.Collections.Generic;
using Valsanix.Report.UI.Views.Wizard;

namespace Valsanix.Report.UI.Services
{
    /// <summary>
    /// Resolves services, views and view models from the application's container.
    /// </summary>
    public interface IIocService
    {
        T Get<T>();

        T GetView<T>();

        T GetViewModel<T>();

        /// <summary>
        /// The wizard pages keyed 1..N in the order they were registered; each call of a value
        /// builds a new page.
        /// </summary>
        Dictionary<int, Func<IWizardPage>> GetWizardPages();
    }
}
