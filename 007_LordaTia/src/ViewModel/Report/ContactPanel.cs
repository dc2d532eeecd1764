/*
 * Keeps an editable working contact next to the contact the panel was built from. The constructor
 * records the original, starts Contact from its clone (or from a new contact when none is given)
 * and picks "U" or "I" to match. Changing InsertUpdateChoice, or leaving edit mode through
 * ChangeCommand, passes a fresh value to Contact.AssignContactValue, so Contact must already be
 * set when either runs.
 */
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes.Task;


namespace LordaTia.ViewModel.Report
{
    public class ContactPanel : BindableBase
    {
        private MTaskContact _originalContact;
        private MTaskContact _contact;

        private bool _editable;

        private string _insertUpdateChoice;

        public MTaskContact Contact
        {
            get => _contact;
            set => SetProperty(ref _contact, value, nameof(Contact));
        }

        public RelayCommand ChangeCommand { get; set; }

        public bool Editable
        {
            get => _editable;
            set => SetProperty(ref _editable, value, nameof(Editable));
        }

        public string InsertUpdateChoice
        {
            get => _insertUpdateChoice;
            set
            {
                SetProperty(ref _insertUpdateChoice, value, nameof(InsertUpdateChoice));
                // "U" reloads a copy of the original contact and any other choice blanks the
                // fields. If no original contact was given, choosing "U" also blanks the fields.
                Contact.AssignContactValue(_insertUpdateChoice == "U" && _originalContact != null ? _originalContact.Clone() : new MTaskContact());
            }
        }

        public void OnChangeCommand(object userdata)
        {
            Editable = !Editable;
            // Only switching editing off resets the values; switching it on keeps Contact as it
            // is.
            if (!Editable)
            {
                Contact.AssignContactValue(_originalContact != null ? _originalContact.Clone() : new MTaskContact());
            }
        }

        public ContactPanel(MTaskContact taskContact)
        {
            _originalContact = taskContact;
            // The field is set directly, not through InsertUpdateChoice, because that setter calls
            // Contact.AssignContactValue while Contact is still null here.
            _insertUpdateChoice = _originalContact != null ? "U" : "I";
            Contact = _originalContact != null ? _originalContact.Clone() : new MTaskContact();
            ChangeCommand = new RelayCommand(OnChangeCommand);
        }
    }
}
