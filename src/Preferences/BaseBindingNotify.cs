/*
 * Base for bindable objects: subclasses call OnPropertyChanged with a property name to raise
 * PropertyChanged for the current subscribers.
 */
using System.ComponentModel;

namespace Preferences
{
    public class BaseBindingNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Raising is skipped when nothing is subscribed, since a null event cannot be invoked.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
