/*
 * Drives a screen that creates or edits a single item of a list shared with the caller. AddItem
 * makes a fresh item and runs the InitListItem hook, while ShowItem binds an existing one. The
 * resulting Mode decides which menu commands AssignMenuCommands offers. Each command handler
 * changes the shared list as needed, returns to the previous screen and returns a canceled result,
 * and Valid is a hook that can block Add and Save.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.ViewModel.Report;

namespace MOT.ViewModel.Report
{
    public class ListItemViewModel<T> : XViewModel where T : new()
    {

        public MMenuCommand AddCmd           = new MMenuCommand(MApplication.GuiTranslate("Add", "Add"));
        public MMenuCommand SaveCmd          = new MMenuCommand(MApplication.GuiTranslate("Save", "Save"));
        public MMenuCommand DeleteCmd        = new MMenuCommand(MApplication.GuiTranslate("Delete", "Delete"));
        public MMenuCommand CancelCmd        = new MMenuCommand(MApplication.GuiTranslate("Abort", "Abort"));

        protected Mode Mode;
        protected ObservableRangeCollection<T> List;

        private T _listItem;
        public T ListItem
        {
            get { return _listItem; }
            set { SetProperty(ref _listItem, value); }
        }

        protected virtual void InitListItem()
        {
        }

        public ListItemViewModel(ObservableRangeCollection<T> list)
        {
            List = list;
            // Starts in Create even though ListItem stays default until AddItem or ShowItem is
            // called, so one of those should run before the screen is shown.
            Mode = Mode.Create;

            AddCmd.Set(OnAddItem);
            DeleteCmd.Set(OnDeleteItem);
            SaveCmd.Set(OnSave);
            CancelCmd.Set(OnCancel);
        }

        public void AddItem()
        {
            ListItem = new T();
            InitListItem();
            Mode = Mode.Create;
        }

        public void ShowItem(T item)
        {
            ListItem = item;
            Mode = Mode.Edit;
        }

        public override void AssignMenuCommands(XScreen result)
        {
            switch (Mode)
            {
                case Mode.Create:
                    result.AddMenuElement(AddCmd);
                    result.AddMenuElement(CancelCmd);
                    break;
                case Mode.Edit:
                    result.AddMenuElement(SaveCmd);
                    result.AddMenuElement(DeleteCmd);
                    break;
            }
        }

        protected virtual EventResult OnAddItem(MEvent ev)
        {
            if (!Valid())
            {
                return EventResult.Canceled();
            }

            // The item is appended only here, after validation, so cancelling a new item leaves
            // the list untouched.
            List.Add(ListItem);
            XApplication.Instance.BackToPreviousScreen();
            return EventResult.Canceled();
        }

        protected virtual EventResult OnDeleteItem(MEvent ev)
        {
            List.Remove(ListItem);
            XApplication.Instance.BackToPreviousScreen();

            return EventResult.Canceled();
        }

        protected virtual EventResult OnSave(MEvent ev)
        {
            if (!Valid())
            {
                return EventResult.Canceled();
            }

            XApplication.Instance.BackToPreviousScreen();
            // ShowItem binds the caller's own item, so for a class type the edits are already in
            // the list; this call only raises a change notification so that views refresh.
            List.NotifyCollectionChanged();

            return EventResult.Canceled();
        }

        protected virtual EventResult OnCancel(MEvent ev)
        {
            XApplication.Instance.BackToPreviousScreen();
            return EventResult.Canceled();
        }

        /// <summary>
        /// The default accepts every item; subclasses override it to block Add and Save.
        /// </summary>
        protected virtual bool Valid()
        {
            return true;
        }

    }

}
