/*
 * Base for picker fields: its two commands call the subclass's OnPick and OnDelete, and
 * ReadablePickedValue asks the subclass for display text on every read.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utilities;

namespace MOT.ViewModel.Forms.Components
{
    public abstract class UIAbstractPicker : UIFieldBase
    {
        [Transient]
        public string ReadablePickedValue
        {
            get { return _toReadableStr(); }
        }

        protected abstract string _toReadableStr();

        [DoNotCloneProperty, Transient]
        public RelayCommand TakeEntityCmd { get; set; }


        [DoNotCloneProperty, Transient]
        public RelayCommand DeleteEntityCmd { get; }

        public UIAbstractPicker()
        {
            // Built in the constructor so the commands exist before any view binds to them.
            TakeEntityCmd = new RelayCommand(o =>{OnPick();} );
            DeleteEntityCmd = new RelayCommand(o => { OnDelete(); });
        }

        protected abstract void OnDelete();
        protected abstract void OnPick();

        public override void Init(FormContext ctx)
        {
            base.Init(ctx);
            // Keeps the context in _context once the base initialization has run.
            _context = ctx;
        }
    }
}
