using System;
using System.Collections.Generic;
using EvviRel.AppBase.Gui;

namespace EvviRel.AppBase.X
{
    /// <summary>
    /// A screen shown for a view model (XScreen): the screen stack tells it when it is activated and
    /// deactivated, and its menu commands come from the model.
    /// </summary>
    public interface IXView
    {
        void WillActivate(ActivationDirection direction);
        void Activated(ActivationDirection direction);
        bool Deactivating();
        void Deactivated();
        event EventHandler<EventArgs> OnActivated;
        event EventHandler<EventArgs> OnDeactivated;

        void AddMenuElement(MMenuCommand item);
        void RemoveMenuElement(MMenuCommand item);
        void ClearMenu();
        List<MMenuCommand> Menus { get; }
    }
}
