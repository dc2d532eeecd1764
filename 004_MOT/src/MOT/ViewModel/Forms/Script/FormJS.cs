using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jint;
using Jint.Native;
using Jint.Runtime.Debugger;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Form;
using MOT.ViewModel.Forms.Components;
using Newtonsoft.Json.Linq;

namespace MOT.ViewModel.Forms.Script
{
    /// <summary>
    /// Hosts one Jint engine per form; every script of the form shares its globals, so values set
    /// by one script stay visible to later ones.
    /// </summary>
    public class FormJS
    {
        /// <summary>
        /// Suffix for the names of isolated script functions; it only grows, so each isolated call
        /// defines a new global function.
        /// </summary>
        private int _functionCounter = 1;

        private Engine _engine;

        protected FormContext ctx;
        protected FormJsAdapter _formJs;

        private readonly Dictionary<string, object> _dataSets = new Dictionary<string, object>();
        private readonly Dictionary<string, JsFormCtx> _tableRows = new Dictionary<string, JsFormCtx>();
        private readonly HashSet<string> _deactivatedListeners = new HashSet<string>();

        protected UIForm UIForm { get { return ctx.UIForm; } }
        protected MForm Form { get { return ctx.UIForm.Form; } }

        /// <summary>
        /// Init javascript engine and adapters
        /// </summary>
        public virtual void Init(FormContext ctx, Dictionary<string, object> additionalAdapters = null)
        {
            this.ctx = ctx;
            // A fresh engine on each Init drops every global left by scripts run before.
            _engine = new Engine();
            
            _engine.SetValue("log", new Action<string>(Log));

            //Context config
            //Top level adapters
            _engine.SetValue("Form", BuildFormJsAdapter());
            _engine.SetValue("Server", BuildServerJsAdapter());
            _engine.SetValue("GeoMap", new GeoMapJsAdapter());            
            _engine.SetValue("Util", new UtilJSAdapter(ctx));
            _engine.SetValue("Lov", BuildLovJsAdapter());
            _engine.SetValue("User", BuildUserJsAdapter());

            //Set OrderUtil for Tasks, Reports and Task Status
            if (ctx.Form.GetFormType().Type == "Task"
                || ctx.Form.GetFormType().Type == "Report"
                || ctx.Form.GetFormType().Type == "TaskStatus")
            {
                _engine.SetValue("OrderUtil", new TaskUtilJsAdapter(ctx));
            } 

            //FENTEVEX TableAdapters are in FormJsAdapter (_formJs)

            //Additional adapters
            foreach (var a in GetAdapters(ctx))
            {                
                _engine.SetValue(a.Key, a.Value);
            }

            //Additional object adapters
            if (additionalAdapters != null)
            {
                // Set last, so these override both built-in and GetAdapters entries with the same
                // key.
                foreach(var a in additionalAdapters)
                {
                    _engine.SetValue(a.Key, a.Value);
                }
            }

            //Datasets handed in before the engine started (AddDataSetInstance)
            foreach (var ds in _dataSets)
            {
                _engine.SetValue(ds.Key, ds.Value);
            }

            //Init Table row adapters jsengine  
            foreach (var screen in UIForm.Screens)
            {
                // Tables may be null on a screen; unnamed tables are skipped because adapters are
                // looked up by field name.
                for (int t = 0; screen.Tables != null && t < screen.Tables.Count; t++)
                {
                    if (!string.IsNullOrEmpty(screen.Tables[t].Field.FieldName))
                    {
                        TableRowJSAdapter tableAdapter = null;
                        if (_formJs.TableAdapters.TryGetValue(screen.Tables[t].Field.FieldName, out tableAdapter))
                        {
                            screen.Tables[t].InitializeTableJSEngine(_engine, tableAdapter);
                        }
                    }                    
                }
            }
        }

        /// <summary>
        /// Returns an Adapter and sets it to FormJsAdapter_formJs
        /// </summary>
        protected virtual FormJsAdapter BuildFormJsAdapter()
        {
            return _formJs = new FormJsAdapter(ctx);        
        }


        /// <summary>
        /// Step handler that logs each statement position and keeps stepping into calls.
        /// </summary>
        private Jint.Runtime.Debugger.StepMode OnEngineStep(object sender, DebugInformation e)
        {
            EvviRel.AppBase.Log.Logger.info($"Line {e.Location.Start.Line}, Char {e.Location.Start.Column} ");
            return Jint.Runtime.Debugger.StepMode.Into;
        }

        protected virtual Dictionary<string, BaseJsAdapter> GetAdapters(FormContext ctx)
        {
            return new Dictionary<string, BaseJsAdapter>();
        }    

        protected virtual ServerJsAdapter BuildServerJsAdapter()
        {                                                          
            return new ServerJsAdapter(Form.FormInstance, Form.VersionId, OnCallCompleted);
        }

        /// <summary>
        /// Handed to ServerJsAdapter; runs the named script function with the server's answer as
        /// arguments.
        /// </summary>
        protected void OnCallCompleted(string functionName, object[] args)
        {
            ExecuteScriptHandler(functionName, args);
        }

        protected virtual LovJSAdapter BuildLovJsAdapter()
        {                                                                                
            return new LovJSAdapter(OnCallCompletedExecJs);
        }

        protected virtual UserJSAdapter BuildUserJsAdapter()
        {
            return new UserJSAdapter(OnCallCompletedExecJs);
        }

        /// <summary>
        /// Answer callback for Lov and User: calls the named script function once per record, each
        /// record passed as a JS object of string properties.
        /// </summary>
        protected void OnCallCompletedExecJs(string functionName, Dictionary<string, string>[] args)
        {
            // Empty or null answers call nothing, so the script function is never invoked for zero
            // records.
            if (args == null || !args.Any())
            {
                return;
            }

            //pack result into a structure for Javascript
            //bug in Jint - result as array returns always null, as workaround using object for result
            var script = "function _funct_jsFentevexCall() { \n";
            for (int i = 0; i < args.Length; i++)
            {
                // Keys are written unquoted, so each key must be a valid JS identifier; values are
                // escaped and null becomes "". Example: {A="1",B=null} gives var o0 =
                // {A:"1",B:""}.
                script += $" var o{i} = {{"+ args[i].Select((kv)=>kv.Key+":\""+ StringUtils.Escape(kv.Value ?? "") + "\"").Aggregate((a,b)=> a+","+b) +"}\n";
                script += $"  {functionName}(o{i})\n";
            }
            script += "}";
            // Wrapping in a function keeps o0, o1 … local instead of adding them as engine
            // globals.
            script += "\n_funct_jsFentevexCall();";

            //Exec
            ExecuteScript("OnCallCompletedExecJs " + functionName, script);
        }

        private void Log(string msg)
        {
            EvviRel.AppBase.Log.Logger.info(msg);
        }
        
        /// <summary>
        /// Executes save script, expects a boolean result, return true if true or result not boolean, false if false
        /// </summary>
        public bool ExecuteSaveScript() 
        {
            if (!String.IsNullOrEmpty(this.Form.SaveScript))
            {
                //If someone wants to save data into script itself
                try
                {
                    var scope = new Dictionary<string, object>();

                    // Isolated, so the scope holds no keys here.
                    var ret = ExecuteScript("SaveScript", this.Form.SaveScript, true, false, scope);

                    // With isolation a boolean is returned as bool; any other result, including
                    // null after a script error, counts as true.
                    if (ret is Nullable<bool>)
                        return ((Nullable<bool>)ret).Value;

                    return true;
                }
                catch
                {
                    //should not happen, anyway just log...
                    EvviRel.AppBase.Log.Logger.info("FormJs - ExecuteSaveScript: As SaveScript execution we expecetd a boolean Result. Assume true!\n" + this.Form.SaveScript);

                    // Errors here never block saving.
                    return true;
                }

            }else{
                return true;
            }            
        }

        /// <summary>
        /// Executes scripts, not for result, so isolate and unique do not apply
        /// </summary>
        public void ExecuteInitScript() 
        {
            //Form InitScript            
            if (!String.IsNullOrEmpty(Form.InitScript))
            {
                ExecuteScript("InitScript", Form.InitScript);
            }
            
            //Table OnInitRow scripts
            foreach (var t in UIForm.Screens.Where(s => s.Tables != null).SelectMany(s => s.Tables))
            {
                var column = t.Field as MFormTable;
                // Rows run only for table fields that have a non-empty OnRowInitScript and a
                // registered adapter.
                if (column != null && !String.IsNullOrEmpty(t.Field.FieldName)) {
                    if (string.IsNullOrEmpty(column.OnRowInitScript))
                    {
                        continue;
                    }
                    TableRowJSAdapter tableAdapter = null;
                    if (_formJs.TableAdapters.TryGetValue(t.Field.FieldName, out tableAdapter))
                    {                       
                        for (int i=0; i<t.Rows.Count;i++)
                        {   
                            // Runs once per existing row, identified by its Seq rather than its
                            // index.
                            ExecuteTableScript(column, t.Rows[i].Seq, column.OnRowInitScript, false);
                        }
                    }                    
                }
            }
        }

        /// <summary>
        /// A dataset the scripts see under its name; kept for a later Init.
        /// </summary>
        public void AddDataSetInstance(string name, object instance)
        {
            _dataSets[name] = instance;
            _engine?.SetValue(name, instance);
        }

        /// <summary>
        /// The dataset of that name, or null when none was handed in.
        /// </summary>
        public DatasetJsonProxy findDataset(string name)
        {
            return _dataSets.TryGetValue(name, out var instance) ? new DatasetJsonProxy(name, instance) : null;
        }

        /// <summary>
        /// The row context of the table on the dataset of that name (one per pair), or null when
        /// no such dataset was handed in.
        /// </summary>
        public JsFormCtx findTableRow(string dataset, UITable table)
        {
            if (!_dataSets.ContainsKey(dataset))
                return null;
            var key = dataset + "/" + table.Name;
            if (!_tableRows.TryGetValue(key, out var row))
            {
                row = new JsFormCtx(dataset, table);
                _tableRows.Add(key, row);
            }
            return row;
        }

        /// <summary>
        /// A row change function that is not run while its row has listeners of its own.
        /// </summary>
        public void AddDeactivatedListener(string functionName)
        {
            _deactivatedListeners.Add(functionName);
        }

        public void RemoveDeactivatedListener(string functionName)
        {
            _deactivatedListeners.Remove(functionName);
        }

        /// <summary>
        /// After the store results are posted each dataset row tells of its change: to its
        /// listeners while its function is deactivated, else through the script function when the
        /// form defines it.
        /// </summary>
        public void ExecuteTriggerScript()
        {
            foreach (var row in _tableRows.Values.ToList())
            {
                var fn = row.onRowchangedFunctionName;
                if (_deactivatedListeners.Contains(fn))
                    row.RaiseRowChange();
                else if (_engine.Evaluate("typeof " + fn + " === 'function'").AsBoolean())
                    ExecuteScript(fn, fn + "()");
            }
        }

        /// <summary>
        /// Returns null when there is no script; otherwise the script sees the current value as
        /// "value" and the field adapter as "Field".
        /// </summary>
        public object ExecuteFieldBaseScript(IFormField Field, string script, object value, FieldJsAdapter adapter, bool isolate)
        {
            if (string.IsNullOrEmpty(script))
                return null;

            var scope = new Dictionary<string, object>() { { "value", value},
                { "Field", adapter } 
            };
            return ExecuteScript(Field.FieldName, script, isolate, false, scope);
        }
                
        public object ExecuteTableInitScript(UITable table, int colIdx, long seq, string script, bool isolate)
        {
            //Find all column.Values except ownValue and add into Rows, e.g Area.length
            List<string> cur = (from r in table.Rows select r.ColumnValues[colIdx].Value.ToString()).ToList();

            //should already exists
            var util = this._engine.GetValue("Util").ToObject() as UtilJSAdapter;
            if (util == null)
                throw new NotImplementedException("ExecuteTableInitScript missing UtilJSAdapter for: '" + table.Field.FieldName + "'");
            // Util is the shared global adapter, so Rows stays set after this call until the next
            // one replaces it.
            util.Rows = cur;
            var scope = new Dictionary<string, object>() { { "Util", util} };

            // Runs on the engine of the table's own form context, which may differ from this
            // instance.
            return table.Form.FormCtx.js.ExecuteTableScript(table.MTableForm, seq, script, isolate, scope);
        }

        public object ExecuteTableNewRowInitScript(UITable table, UITableRow row, string script, bool isolate)
        {
            TableRowJSAdapter tableAdapter = null;
            if (!_formJs.TableAdapters.TryGetValue(table.Field.FieldName, out tableAdapter))
            {
                throw new NotImplementedException("ExecuteTableNewRowInitScript missing tableJsAdapter for: '" + table.Field.FieldName + "'");
            }
            // Index comes from the list position; the row must already be in table.Rows, otherwise
            // the index is -1.
            tableAdapter.SetRowIndex(row, table.Rows.IndexOf(row));
            var scope = new Dictionary<string, object>() { { "Table", tableAdapter } };
            return ExecuteScript(table.Name, script, isolate, false, scope);
        }

        public object ExecuteTableRowColValScript(UITable uiTable, int seq, string script, UIFieldBase field, bool isolate = false)
        {
            TableRowJSAdapter tableAdapter = null;
            if (!_formJs.TableAdapters.TryGetValue(uiTable.Field.FieldName, out tableAdapter))
            {
                throw new NotImplementedException("ExecuteTableRowColValScript missing tableJsAdapter for: '" + uiTable.Field.FieldName + "'");
            }

            // Here seq is used as a list index, not as a row Seq value.
            tableAdapter.SetRowIndex(uiTable.Rows[seq], seq);
            tableAdapter.SetField(field);

            // "Field" and "Table" are the same adapter, so scripts can use either name.
            var scope = new Dictionary<string, object>() { { "value", field.Value },
                { "Field", tableAdapter }, 
                { "Table", tableAdapter } };
            return ExecuteScript(uiTable.Name, script, isolate, false, scope);
        }

        public object ExecuteTableScript(MFormTable table, long seq, string script, bool isolate, Dictionary<string, object> scope = null)
        {
            var uitable = UIForm.FindTable(table.FieldName);
            // A new adapter per call, not the one in _formJs.TableAdapters.
            var tableAdapter = new TableRowJSAdapter(uitable);
            // Throws if no row has this Seq.
            var row = uitable.Rows.First(r => r.Seq == seq);
            tableAdapter.SetRowIndex(row, uitable.Rows.IndexOf(row));
            if (scope == null)
                scope = new Dictionary<string, object>();
            // Add throws if the caller's scope already has "Field" or "Table".
            scope.Add("Field", tableAdapter);
            scope.Add("Table", tableAdapter);

            return ExecuteScript(table.FieldName, script, isolate, false, scope);
        }

        /// <summary>
        /// evaluate a js fragment
        /// </summary>
        /// <param name="scriptId">Id of the script, used for logging and error messages</param>
        /// <param name="js">Script to be evaluated</param>
        /// <param name="isolate">Create a function and isolate it with its context. Several function calls will have distinct parameter contents</param>
        private object ExecuteScript(string scriptId, string js, bool isolate = false, bool unique=false, Dictionary<string, object> scope = null)
        {

            if (String.IsNullOrWhiteSpace(js)) return null;

            EvviRel.AppBase.Log.Logger.info($"FormJS: {Form.FormName} {scriptId}: {js}");
            try
            {
                // Isolation needs a scope: the scope keys become parameter names, and values are
                // passed in the same key order.
                if (isolate && scope!=null)
                {
                    var scriptName = $"_f{_functionCounter++}";
                    var scopeParams = scope == null ? "" : string.Join<string>(",", scope.Keys);
                    // The script body must use return to give a result; without it the call yields
                    // undefined.
                    _engine.Execute(scriptName + " = function(" + scopeParams + ") { " + js + "} ");
                    var c = new JsValue[scope.Count];
                    int i = 0;
                    foreach(var p in scope.Keys)
                    {
                        c[i] = JsValue.FromObject(_engine, scope[p]);
                        i++;
                    } 

                    var res = _engine.Invoke(scriptName, c);

                    if (res.IsBoolean())
                        return res.AsBoolean();
                    else
                        return res;
                }

                // Without isolation the scope values become engine globals and stay set after this
                // script.
                if(scope!=null)
                {
                    foreach (var key in scope.Keys)
                        _engine.SetValue(key, scope[key]);
                }

                // Returns the value of the last statement evaluated.
                return _engine.Evaluate(js).ToObject();
            }
            catch (Exception ex)
            {
                // Every error is shown to the user, logged, and turned into a null result; callers
                // never see the exception.
                string message = ex.Message; 
                MApplication.Instance.ShowMessage(MApplication.Translate("JavascriptError", "Javascript error"), $"{Form.FormName} {scriptId} {message}", MessageType.Error);                
                    EvviRel.AppBase.Log.Logger.error(ex);
                    EvviRel.AppBase.Log.Logger.info($"{this}.JS: {js}");
                return null;
            }
        }

        /// <summary>
        /// Execute a javascript function async initialized with a call from server
        /// </summary>
        private void ExecuteScriptHandler(string functionName, object[] parameters)
        {
            // Run through ExecuteScript, so a missing function or a script error is shown and
            // logged, not thrown.
            var scriptId = "ScriptId: " + Form.FormName + " ExecuteScriptHandler: " + functionName;
            EvviRel.AppBase.Log.Logger.info(scriptId);

            //4 types: null, bool, string, int-long-double
            var ps = string.Join(",",parameters.Select(CToJs));
            var js = functionName + "(" + ps + ")";

            //execute script
            ExecuteScript(scriptId, js);
        }

        /// <summary>
        /// Convert an object into its not strict javascript representation.
        /// Do not use for Json
        /// </summary>        
        private string CToJs(object o)
        {
            if (o == null)
                return "null";

            if (o is bool)
                return o.ToString().ToLower();

            if (o is string)
                return "\"" + StringUtils.Escape((string)o) + "\"";

            if (o is int)
                return o.ToString();

            if (o is long)
                return o.ToString();

            // Uses the invariant culture, so the decimal separator is always a dot.
            if (o is double)
                return ((double)o).ToString(System.Globalization.CultureInfo.InvariantCulture);

            if (o is DateTime)
            {
                DateTime dt = (DateTime)o;
                // Milliseconds since the Unix epoch with no time-zone conversion, so the DateTime
                // is read as if it were UTC. Example: 1970-01-02 gives new Date(86400000).
                return $"new Date({ dt.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture) })";
            }

            throw new Exception("unhandled object type $" + o.GetType().FullName);
        }


    }
}
