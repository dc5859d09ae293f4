/*
 * Gives a view model the properties of a model object, with change tracking and validation.
 * Subclass properties call GetValue and SetValue under their own name; SetValue writes the model
 * member through reflection, records the first value it replaces, re-validates and raises the
 * change events. Child wrappers and ChangeTrackingCollections registered in the Initialize methods
 * share in IsChanged, IsValid, AcceptChanges and RejectChanges, and their IsChanged and IsValid
 * events are passed on. Validation combines DataAnnotations on the wrapper with the overridable
 * Validate(ValidationContext).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Valsanix.Report.ModelWrappers.Wrapper.Base
{
    /// <summary>
    /// Wraps a model: properties read and write the model member of the same name, keep the
    /// original value of each changed member, validate after every change and take the changes of
    /// registered child wrappers and collections into IsChanged and IsValid.
    /// </summary>
    public class ModelWrapper<T> : NotifyDataErrorInfoBase, IValidatableTrackingObject, IValidatableObject
    {
        /// <summary>
        /// Suffixes of companion properties; SetValue also raises "&lt;Name&gt;IsChanged", so such
        /// a property refreshes.
        /// </summary>
        private const string OriginalValueSuffix = "OriginalValue";
        private const string IsChangedSuffix = "IsChanged";

        /// <summary>
        /// Maps each property name to the model value it had before its first change since the last
        /// accept. A property counts as changed exactly while it has an entry here.
        /// </summary>
        private readonly Dictionary<string, object> _originalValues = new Dictionary<string, object>();
        private readonly List<IValidatableTrackingObject> _trackingObjects = new List<IValidatableTrackingObject>();

        public ModelWrapper(T model)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            Model = model;
            // These virtual calls run from the base constructor, so overrides run before the
            // subclass constructor's body.
            InitializeComplexProperties(model);
            InitializeCollectionProperties(model);
            // Validating at once means a new wrapper already shows errors for invalid model data.
            Validate();
        }

        public T Model { get; private set; }

        public bool IsChanged => _originalValues.Count > 0 || _trackingObjects.Any(t => t.IsChanged);

        public bool IsValid => !HasErrors && _trackingObjects.All(t => t.IsValid);

        public void AcceptChanges()
        {
            _originalValues.Clear();
            foreach (var trackingObject in _trackingObjects)
            {
                trackingObject.AcceptChanges();
            }

            // An empty name tells bindings, and a parent ChangeTrackingCollection, that every
            // property may have changed.
            OnPropertyChanged(string.Empty);
        }

        public void RejectChanges()
        {
            foreach (var originalValue in _originalValues)
            {
                // Values are written straight to the model, not through SetValue, so no event is
                // raised per property; the single empty-name event below covers them all.
                typeof(T).GetProperty(originalValue.Key).SetValue(Model, originalValue.Value);
            }

            _originalValues.Clear();
            foreach (var trackingObject in _trackingObjects)
            {
                trackingObject.RejectChanges();
            }

            Validate();
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Rebuilds the errors from Validate(ValidationContext) and the DataAnnotations of the
        /// wrapper, one list of messages per property name.
        /// </summary>
        public void Validate()
        {
            ClearErrors();

            var results = new List<ValidationResult>();
            // The last argument makes every attribute count, not just [Required]. Because the
            // wrapper is IValidatableObject, its Validate(ValidationContext) rules also run, but
            // only when all attribute checks pass.
            Validator.TryValidateObject(this, new ValidationContext(this), results, true);

            // A result naming several members is filed under each of them. A result naming no
            // member is recorded nowhere.
            foreach (var propertyName in results.SelectMany(r => r.MemberNames).Distinct().ToList())
            {
                Errors[propertyName] = results.Where(r => r.MemberNames.Contains(propertyName)).Select(r => r.ErrorMessage).Distinct().ToList();
                OnErrorsChanged(propertyName);
            }

            OnPropertyChanged(nameof(IsValid));
        }

        public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // By default there are no rules across properties; subclasses override this to add
            // them.
            yield break;
        }

        /// <summary>
        /// Subclasses wrap child objects here and hand them to RegisterComplex; collections go to
        /// RegisterCollection in the method below.
        /// </summary>
        protected virtual void InitializeComplexProperties(T model)
        {
        }

        protected virtual void InitializeCollectionProperties(T model)
        {
        }

        protected TValue GetValue<TValue>([CallerMemberName] string propertyName = null)
        {
            // The model must have a property with the caller's name; otherwise GetProperty returns
            // null and the read fails.
            return (TValue)typeof(T).GetProperty(propertyName).GetValue(Model);
        }

        /// <summary>
        /// Called from a "&lt;Name&gt;OriginalValue" property without a name, the suffix is dropped.
        /// </summary>
        protected TValue GetOriginalValue<TValue>([CallerMemberName] string propertyName = null)
        {
            propertyName = RemoveSuffix(propertyName, OriginalValueSuffix);
            // For example, a FirstNameOriginalValue property calling with no argument looks up
            // FirstName. When nothing is recorded for it, the current model value is returned.
            return _originalValues.ContainsKey(propertyName) ? (TValue)_originalValues[propertyName] : GetValue<TValue>(propertyName);
        }

        /// <summary>
        /// Called from a "&lt;Name&gt;IsChanged" property without a name, the suffix is dropped.
        /// </summary>
        protected bool GetIsChanged([CallerMemberName] string propertyName = null)
        {
            return _originalValues.ContainsKey(RemoveSuffix(propertyName, IsChangedSuffix));
        }

        protected void SetValue<TValue>(TValue newValue, [CallerMemberName] string propertyName = null)
        {
            var propertyInfo = typeof(T).GetProperty(propertyName);
            var currentValue = propertyInfo.GetValue(Model);
            // Equals uses the values' own equality, so setting an equal value records nothing and
            // raises no events.
            if (Equals(currentValue, newValue))
                return;

            // The first change keeps the value it replaced; setting that value back again means
            // the property is no longer changed.
            if (!_originalValues.ContainsKey(propertyName))
                _originalValues.Add(propertyName, currentValue);
            else if (Equals(_originalValues[propertyName], newValue))
                _originalValues.Remove(propertyName);

            // For example, Name "A" set to "B" records "A"; a later "C" keeps "A"; and setting "A"
            // again drops the record.
            propertyInfo.SetValue(Model, newValue);
            // Validation runs once the model holds the new value and before the events, so
            // bindings read the new errors.
            Validate();
            OnPropertyChanged(propertyName);
            OnPropertyChanged(propertyName + IsChangedSuffix);
            // This event reaches a parent collection's ItemPropertyChanged, which updates its
            // modified list.
            OnPropertyChanged(nameof(IsChanged));
        }

        protected void RegisterComplex<TModel>(ModelWrapper<TModel> wrapper)
        {
            RegisterTrackingObject(wrapper);
        }

        /// <summary>
        /// Keeps the model's list equal to the models of the wrapper collection.
        /// </summary>
        protected void RegisterCollection<TWrapper, TModel>(ChangeTrackingCollection<TWrapper> wrapperCollection, ICollection<TModel> modelCollection)
            where TWrapper : ModelWrapper<TModel>
        {
            wrapperCollection.CollectionChanged += (s, e) =>
            {
                // The model list is cleared and refilled on every change, so its order follows the
                // wrappers and anything else in it is replaced.
                modelCollection.Clear();
                foreach (var wrapper in wrapperCollection)
                {
                    modelCollection.Add(wrapper.Model);
                }

                // Re-validating lets rules that look at the collection see its new contents.
                Validate();
            };
            RegisterTrackingObject(wrapperCollection);
        }

        private void RegisterTrackingObject(IValidatableTrackingObject trackingObject)
        {
            _trackingObjects.Add(trackingObject);
            // Only IsChanged and IsValid are passed on; other child property events stay with the
            // child.
            trackingObject.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IsChanged))
                    OnPropertyChanged(nameof(IsChanged));
                else if (e.PropertyName == nameof(IsValid))
                    OnPropertyChanged(nameof(IsValid));
            };
        }

        private static string RemoveSuffix(string propertyName, string suffix)
        {
            // For example, "NameIsChanged" gives "Name". The length check keeps a property named
            // exactly "IsChanged" from becoming an empty name.
            return propertyName.EndsWith(suffix, StringComparison.Ordinal) && propertyName.Length > suffix.Length
                       ? propertyName.Substring(0, propertyName.Length - suffix.Length)
                       : propertyName;
        }
    }
}
