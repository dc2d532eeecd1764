/*
 * A screen that hands its lifecycle, menu and logging calls to an optional view model. The
 * constructor registers the screen with the model and builds its menu, and Dispose unregisters it.
 * Activation and deactivation raise weak events on either side of the model's own callbacks, and
 * on phones they lock and unlock orientation. IsContext takes its answer either from the model's
 * flag or from whether the model's class overrides DoBack.
 */
using System;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase.Proxy;
using EvviRel.AppBase.Gui;
using System.Collections.Generic;

namespace EvviRel.AppBase.X
{
    public class XScreen : MAbstractScreen, IXView
    {
        public delegate bool ManualBackAction();

        XViewModel _Model;       

        public bool IsContext 
        { 
            get
            { 
                if(_Model == null)
                    return false;

                // An explicit IsContext value on the model wins over the reflection check below.
                if (_Model.IsContext != null)
                    return _Model.IsContext.Value;

                var t = _Model.GetType();
                if (t == null)
                    return false;

                // Looks up the public DoBack(XScreen) method. If the model's class overrides it,
                // DeclaringType is that subclass and the screen counts as a context. For example,
                // a model whose class overrides DoBack yields true, while one inheriting the base
                // version yields XViewModel and so false.
                var i = t.GetMethod("DoBack", 
                    new Type[] { typeof(XScreen) })
                    .DeclaringType;

                return i != null
                    && i != typeof(XViewModel);
            } 
        }

        public XViewModel Model
        {
            get
            {
                return _Model;
            }
        }

        bool disposed;
        protected SmartWeakEvent<EventArgs> _WEOnActivated = new SmartWeakEvent<EventArgs>();
        protected SmartWeakEvent<EventArgs> _WEOnDeactivated = new SmartWeakEvent<EventArgs>();

        ManualBackAction _manualBack;
        
        /// <summary>
        /// The model is optional. When one is given, the screen registers itself first, then the
        /// menu is cleared, commands are assigned and the style is applied, in that order.
        /// </summary>
        public XScreen(IBaseScreenProxy pxy, XViewModel model = null)
            : base(pxy)    
        { 
            _Model = model;
            if (_Model != null)
            {
                _Model.RegisterView(this);
                _Model.ClearMenu();
                _Model.AssignMenuCommands(this);
                _Model.SetMenuStyle();
            }
        }

        /// <summary>
        /// The disposed flag limits UnRegisterView to one call. _Model is cleared on every call, so
        /// afterwards Model returns null and the lifecycle methods and Log do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing && _Model != null)
                    _Model.UnRegisterView(this);
                disposed = true;
            }
            _Model = null;
            base.Dispose(disposing);
        }

        public IViewModelValidator Validator
        {
            get
            {
                return _Model as IViewModelValidator;
            }
        }


        #region IXView Members

        public void WillActivate(ActivationDirection direction)
        {
            if (Model != null)
                Model.WillActivate(this, direction);
        }

        public void Activated(ActivationDirection direction)
        {
            // OnActivated subscribers are notified before the model's Activated runs.
            _WEOnActivated.Raise(this, null, false);
            if (Model != null)
                Model.Activated(this, direction);
            // The orientation is locked only when the screen sets a non-default Orientation on a
            // phone. Deactivated unlocks under the same test, so the lock and unlock stay paired
            // while Orientation is unchanged.
            if (Orientation != default(LoOrientation))
            {
                if (MApplication.Instance.Platform.IsPhone())
                {
                    MApplication.Instance.Platform.LockOrientation(Orientation);
                }
            }
        }

        public bool Deactivating()
        {
            // With no model, deactivation is always allowed. Otherwise the model's answer decides
            // whether it may proceed.
            if (Model == null)
                return true;
            return Model.Deactivating(this); 
        }

        public void Deactivated()
        {
            if (Model != null)
                Model.Deactivated(this);
            if (Orientation != default(LoOrientation))
            {
                if (MApplication.Instance.Platform.IsPhone())
                {
                    MApplication.Instance.Platform.UnlockOrientation();
                }
            }
            // OnDeactivated fires last, mirroring Activated, where the event fires first.
            _WEOnDeactivated.Raise(this, null, false);
        }

        /// <summary>
        /// Handlers are stored in the SmartWeakEvent field rather than in a plain delegate field.
        /// </summary>
        public event EventHandler<EventArgs> OnActivated
        {
            add
            {
                _WEOnActivated.Add(value);
            }
            remove
            {
                _WEOnActivated.Remove(value);
            }
        }

        public event EventHandler<EventArgs> OnDeactivated
        {
            add
            {
                _WEOnDeactivated.Add(value);
            }
            remove
            {
                _WEOnDeactivated.Remove(value);
            }
        }
        #endregion

        #region IXView Members (MenuItems)
        /// <summary>
        /// These menu members go straight to _Model with no null check, so they need a model to be
        /// present.
        /// </summary>
        public void AddMenuElement(MMenuCommand item)
        {
            _Model.AddMenuElement(item);
        }
        public void RemoveMenuElement(MMenuCommand item)
        {
            _Model.RemoveMenuElement(item);
        }
        public void ClearMenu()
        {
            _Model.ClearMenu();
        }
        public List<MMenuCommand> Menus 
        {
            get
            {
                return _Model.Menus;
            }
        }

        #endregion

        #region DoBack API Extensions
        public ManualBackAction ManualBack
        {
            get
            {
                return _manualBack;
            }
            set
            {
                _manualBack = value;
            }
        }
        #endregion

        public void Log(string indent)
        {
            // Passes the indent to the model. It is silent when there is no model, including after
            // Dispose.
            var m = this.Model;
            if(m == null)
                return;
            m.Log(indent);
        }
    }
}
