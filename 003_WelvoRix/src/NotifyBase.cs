/*
 * Serves as a base for bindable objects. Their setters call SetValue or SetValueUpper, which store
 * a new value only when it differs, then set IsChanged and raise PropertyChanged with the caller's
 * property name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace WelvoRix
{
    public class NotifyBase : INotifyPropertyChanged, INotifyBase
    {
        private bool _isChanged;
        public bool IsChanged
        {
            get { return _isChanged; }
            // Raises its notification on every set, even when the value does not change.
            set { _isChanged = value; OnPropertyChanged("IsChanged"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        protected void SetValue<T>(ref T variableInterna, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(variableInterna, value)) return;

            variableInterna = value;
            // IsChanged is set before the property's own event, so listeners see the IsChanged
            // notification first.
            IsChanged = true;
            OnPropertyChanged(propertyName);
        }

        protected void SetValueUpper(ref string variableInterna, string value, [CallerMemberName] string propertyName = null)
        {
            // Non-empty text is upper-cased with the current culture and trimmed before comparing.
            // For example, " abc " over "ABC" counts as no change.
            value = string.IsNullOrEmpty(value) ? value : value.ToUpper().Trim();

            if (EqualityComparer<string>.Default.Equals(variableInterna, value)) return;

            variableInterna = value;
            IsChanged = true;
            OnPropertyChanged(propertyName);
        }

    }
}
