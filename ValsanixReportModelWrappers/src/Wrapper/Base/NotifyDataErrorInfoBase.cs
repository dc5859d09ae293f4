/*
 * Base class for validating wrappers. It keeps validation messages per property name in a public
 * dictionary and reports them through INotifyDataErrorInfo so WPF bindings can show them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Valsanix.Report.ModelWrappers.Wrapper.Base
{
    public class NotifyDataErrorInfoBase : Observable, INotifyDataErrorInfo
    {
        #region Fields
        public readonly Dictionary<string, List<string>> Errors;
        #endregion

        #region Constructors
        protected NotifyDataErrorInfoBase()
        {
            Errors = new Dictionary<string, List<string>>();
        }
        #endregion

        /// <summary>
        /// True as soon as any property key exists, even if that key's message list is empty.
        /// </summary>
        public bool HasErrors => Errors.Any();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName)
        {
            // A null or unknown property name gives an empty sequence.
            return propertyName == null || !Errors.ContainsKey(propertyName) ? Enumerable.Empty<string>() : Errors[propertyName];
        }

        protected virtual void OnErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        protected void ClearErrors()
        {
            // The keys are copied first because removing entries while enumerating the dictionary
            // would throw. ErrorsChanged is raised once for each cleared property.
            foreach (var propertyName in Errors.Keys.ToList())
            {
                Errors.Remove(propertyName);
                OnErrorsChanged(propertyName);
            }
        }
    }
}
