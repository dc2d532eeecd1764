/*
 * Watches one named property of a BindableBase and passes its value, cast to T, to a callback. The
 * caller sets PropertyName, Source and NewValueCallback, then calls Activate. Activate finds the
 * property by reflection, subscribes to PropertyChanged and delivers the current value at once.
 * Later changes arrive through OnDataModelPropertyChanged.
 */
namespace EvviRel.AppBase.Utils
{
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using EvviRel.AppBase.Log;
    using EvviRel.AppBase.Model;

    /// <summary>
    /// Aim of this helper class is to reduce clun when observing changes of a specific field of a binadablebase
    /// </summary>
    public class BindingHelper<T>
    {
        public string PropertyName { get; set; }

        BindableBase source;
        public BindableBase Source { get => source; set => source = value; }

        public Action<T> NewValueCallback { get; set; }

        PropertyInfo property;

        public BindingHelper()
        {
        }

        public void Activate()
        {
            if (NewValueCallback == null)
            {
                Logger.error("cant find CallbackAction");
                return;
            }

            if (Source == null)
            {
                Logger.error("cant find Source");
                return;
            }

            if (string.IsNullOrEmpty(PropertyName))
            {
                Logger.error("cant find PropertyName");
                return;
            }

            property = Source.GetType().GetProperty(PropertyName);
            if (property == null)
            {
                Logger.error("BindingHelper didnt find Property " + PropertyName + "in class" + Source.GetType());
                return;
            }
            // Removing the handler before adding it keeps a single subscription even when Activate
            // runs more than once on the same source.
            Source.PropertyChanged -= OnDataModelPropertyChanged;
            Source.PropertyChanged += OnDataModelPropertyChanged;
            NewValueCallback((T)property.GetValue(Source));
        }

        private void OnDataModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only notifications naming exactly this property get through. The value is re-read
            // from Source, so a value that does not fit T throws at the cast here.
            if (NewValueCallback != null &&
                e.PropertyName == PropertyName &&
                property != null &&
                Source != null)
            {
                NewValueCallback(((T)property.GetValue(Source)));
            }
        }
    }
}
