using System.ComponentModel;

namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// Combo box whose list depends on another field of the form (its "parent" parameter): the
    /// parent's value is the master value of this list and reloads it when it changes.
    /// </summary>
    public class UICascadeComboBox : UIComboBox
    {
        private UIFieldBase _parent;

        public string ParentFieldName { get; set; }

        protected override void SetForm(UIForm f)
        {
            base.SetForm(f);
            if (_parent != null)
                _parent.PropertyChanged -= OnParentChanged;
            _parent = string.IsNullOrEmpty(ParentFieldName) ? null : f?.FieldByName(ParentFieldName);
            if (_parent != null)
            {
                _parent.PropertyChanged += OnParentChanged;
                MasterValue = _parent.ValueStr;
            }
        }

        private void OnParentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Value))
                MasterValue = _parent.ValueStr;
        }
    }
}
