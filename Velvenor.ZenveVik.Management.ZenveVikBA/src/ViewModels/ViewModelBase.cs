using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels
{
    /// <summary>
    /// Base of the wizard's view models: property change notification and validation of the data
    /// annotation attributes, with the errors kept per property for the view (INotifyDataErrorInfo).
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        #region Private Fields
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        #endregion Private Fields

        #region Methods

        /// <summary>
        /// Called with the bundle each time the page is shown.
        /// </summary>
        public virtual void Initialize(Bundle bundle)
        {
        }

        /// <summary>
        /// Checks the attributes of one property and replaces that property's errors.
        /// </summary>
        protected void ValidateProperty(object value, string propertyName)
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateProperty(value, new ValidationContext(this, null, null) { MemberName = propertyName }, results);
            SetErrors(propertyName, results.Select(r => r.ErrorMessage));
        }

        /// <summary>
        /// Checks the attributes of all properties and replaces all errors.
        /// </summary>
        public void Validate()
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(this, new ValidationContext(this, null, null), results, true);

            foreach (var propertyName in _errors.Keys.ToList())
            {
                SetErrors(propertyName, Enumerable.Empty<string>());
            }
            foreach (var memberErrors in results.SelectMany(r => r.MemberNames.Select(m => new { Member = m, r.ErrorMessage })).GroupBy(e => e.Member))
            {
                SetErrors(memberErrors.Key, memberErrors.Select(e => e.ErrorMessage));
            }
        }

        private void SetErrors(string propertyName, IEnumerable<string> errors)
        {
            var errorList = errors.ToList();
            if (errorList.Count == 0 && !_errors.ContainsKey(propertyName))
                return;

            if (errorList.Count == 0)
                _errors.Remove(propertyName);
            else
                _errors[propertyName] = errorList;

            OnErrorsChanged(propertyName);
        }

        #endregion Methods

        #region Properties

        public bool IsValid
        {
            get { return !HasErrors; }
        }

        public bool HasErrors
        {
            get { return _errors.Count > 0; }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            List<string> errors;
            if (propertyName != null && _errors.TryGetValue(propertyName, out errors))
                return errors;
            return null;
        }

        #endregion Properties

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the name of the property in the expression, e.g.
        /// OnPropertyChanged(() => InstallFolder).
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(((MemberExpression)propertyExpression.Body).Member.Name));
            }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected void OnErrorsChanged(string propertyName)
        {
            var handler = ErrorsChanged;
            if (handler != null)
            {
                handler(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        #endregion Events
    }
}
