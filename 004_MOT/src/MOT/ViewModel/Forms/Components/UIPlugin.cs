/*
 * Backs a form field that opens a plugin. SetField looks up the plugin code from the field's
 * Parameters in the TASKSTATUSNET_PLUGIN list and shows its text as the field value. OpenPluginCmd
 * then passes that code to the NodeViewModel kept in the form context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Lov;
using MOT.ViewModel.Networks;
using Newtonsoft.Json.Linq;

namespace MOT.ViewModel.Forms.Components
{
    internal class UIPlugin : UIFieldBase
    {
        private const string _JsonToken = "Plugin";
        private readonly List<MLOVEntry> _pluginLov;
        private MLOVEntry _lePlugin;

        [Transient]
        public RelayCommand OpenPluginCmd { get; }

        public UIPlugin()
        {
            OpenPluginCmd = new RelayCommand(_openPlugin);
            // The list is loaded once per instance and searched by code in SetField.
            _pluginLov = MLApplication.MLInstance.LOVManager.GetLov("TASKSTATUSNET_PLUGIN", "TASKSTATUSNET_PLUGIN");
        }

        protected override void SetField(IFormField value)
        {
            base.SetField(value);

            if (Parameters is JToken tk)
            {
                try
                {
                    var plugin = tk.Value<string>(_JsonToken);
                    Logger.info($"{this} - plugin: {plugin}");
                    // No match leaves _lePlugin null. An entry with a null code throws and is
                    // caught below.
                    _lePlugin = _pluginLov.FirstOrDefault(x => { return x.Code.Equals(plugin); });
                }
                catch (Exception e)
                {
                    Logger.error(e);
                }

                // Shown even after a lookup failure, with a translated "Undefined" text when no
                // plugin matched.
                SetCustomValue(_lePlugin?.Text ?? MApplication.Translate("Form.UIPlugin.Undefined", "Undefined"));
            }
        }

        private void _openPlugin(object userData)
        {
            if (_lePlugin == null)
            {
                Logger.error($"{this}._openPlugin - plugin not found!!");
                return;
            }

            // The node view model is read from the form context at click time, not stored by this
            // field.
            var node = Form.FormCtx.GetAttribute("NodeVM") as NodeViewModel;
            if (node == null)
            {
                Logger.error($"{this}._openPlugin - Not able to retrieve NodeViewModel!!");
                return;
            }

            node.OpenPlugIn(_lePlugin.Code);
        }
    }
}
