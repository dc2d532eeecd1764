/*
 * Runs a task's process network through node screens and turns its completed node forms into
 * report prefill values. An instance wraps one Network built from cached or persisted data.
 * NodeSelected opens a node screen, confirming it goes through OnConfirmNode to NetworkManager, a
 * save, and then Next, which refreshes ActiveNodes and either opens the single next node or
 * finishes the network and calls OnEnd. The static part reads completed node histories and
 * evaluates each marked form field, either as a plain mark or as a Jint JavaScript snippet, into
 * FormResult entries keyed by report field name. PostProcess then folds each key's entries into
 * one value, in timestamp order with a shared creation counter as tie-break.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Networks;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using MOT.Communication.Datatypes.Form;
using EvviRel.AppBase.X;
using MOT.Model.Network;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Transactionnetwork;
using MOT.Storage;
using MOT.Managers;
using Jint;

namespace MOT.ViewModel.Networks
{
    /// <summary>
    /// The constructor never sets NetworkManager, so it must be assigned before Next, BackNode,
    /// IgnoreNetwork or a node confirmation runs.
    /// </summary>
    public class NetworkViewModel: XViewModel
    {
        public static readonly string StackMarker = "Network";
        /// <summary>
        /// Receives the network state id and a status: OnEnd gets the status from
        /// GetAllowedDestinationStatus, and OnIgnore always gets TaskStatus.Any.
        /// </summary>
        public delegate void OnNetworkChange(int nstId, TaskStatus milestone);

        [JsonIgnore]
        private Communication.Datatypes.Task.MTask _task;
        public MTask Task => _task;
        [JsonIgnore]
        public Model.Network.Network Network   { get; set; }
        [JsonIgnore]
        public Model.Network.NetworkManager NetworkManager { get; set; }

        /// <summary>
        /// Rebuilt from Network.GetActiveNodes after each forward or backward step; NodeSelected
        /// only opens nodes that are in this list.
        /// </summary>
        private ObservableRangeCollection<Model.Network.Node> _activeNodes  = new ObservableRangeCollection<Model.Network.Node>();
        public ObservableRangeCollection<Model.Network.Node>  ActiveNodes 
        { get => _activeNodes;
          set => SetProperty(ref _activeNodes, value);
        }

        [JsonIgnore]
        public OnNetworkChange OnEnd { get; set; }

        [JsonIgnore]
        public OnNetworkChange OnIgnore { get; set; }
        [JsonIgnore]
        public XViewModel ReturnModel;
        /// <summary>
        /// Passed to NetworkPersistency both when the network is loaded and on every SaveNetwork.
        /// </summary>
        public MSatusTransactionNetworkInfo TransactionNetworkInfo;

        public NetworkViewModel(OnNetworkChange onEndNetwork,
                                OnNetworkChange onIgnoreNetwork,
                                MTask task, 
                                MSatusTransactionNetworkInfo networkInfo, 
                                INetwork chached,
                                XViewModel returnModel)
        {
            _task = task;
            TransactionNetworkInfo = networkInfo;
            OnEnd = onEndNetwork;
            OnIgnore = onIgnoreNetwork;
            ReturnModel = returnModel;
            // A non-null cached network is used as is; otherwise NetworkPersistency supplies the
            // updated network for this task and transaction info.
            Network = new Model.Network.Network(chached??NetworkPersistency.Instance.GetUpdatedNetwork(_task,networkInfo), task);

        }
        /// <summary>
        /// Maps the last milestone name to its TaskStatus through MilestoneType.ValueOf; a missing
        /// name or any exception from the lookup gives TaskStatus.Any.
        /// </summary>
        public TaskStatus GetAllowedDestinationStatus()
        {
            if (Network.NetworkDt.LastMilestoneName == null)
            {
                //All posibilities
                return TaskStatus.Any;
            }
            try
            {
                return MilestoneType.ValueOf(Network.NetworkDt.LastMilestoneName).State;
            }
            catch
            {
            }
            return TaskStatus.Any;
        }
        /// <summary>
        /// Advances the screen flow after a change. The background step refreshes ActiveNodes so
        /// that the post step sees the current list. With zero or several active nodes and an
        /// unfinished network, nothing opens and the user picks a node through NodeSelected.
        /// </summary>
        public void Next()
        {
            Logger.info($"{this}.SaveNetwork -------");
            
            // A new network is activated before its active nodes are read; without this the
            // background step would read an inactive network.
            if (Network.IsNew){
                NetworkManager.Activate(Network);
            }

            var eventHandler = new MEventHandler
            {
                OnEventBackground = (ev, result) =>
                {
                    ActiveNodes.Set(Network.GetActiveNodes().ToList());
                    return EventResult.OK(null);
                },
                OnEventPost = (ev, result) =>
                {
                    // Closes the node screen that was just confirmed before the next screen or the
                    // end message appears.
                    if (MApplication.Instance.Platform.HasScreenByID(NodeViewModel.StackMarker))
                    {
                        MApplication.Instance.Platform.BackToPreviousScreen();
                    }
                    if (IsEnd())
                    {
                        Logger.info("Network is finish: Removing all metareports in order to prefill!");
                        // Runs before SaveNetwork and OnEnd, so any OnEnd handler that reads this
                        // task's stored reports finds them already removed.
                        MLApplication.MLInstance.ReportManager.Remove(_task.Id,
                            TBReportStorageEntry.EntityType.Task,
                            500, null, null, null, null,
                            taskAllocId: _task.TaskAllocId);
                        SaveNetwork();

                        MApplication.Instance.ShowMessage(MApplication.Translate("Info", "Information"),
                            MApplication.Translate("NodeViewModel.NetworkIsFinished", "Network is finished"),
                            MessageType.Info);
                        if (OnEnd != null)
                        {
                            // Called only after the final save, with the state id and the status
                            // derived from the last milestone.
                            OnEnd(Network.NetworkDt.NetworkStateId, GetAllowedDestinationStatus());
                        }
                    }
                    else if (ActiveNodes.Count == 1)
                    {
                        // Deferred through PostponeExecuteInUI instead of called inline, so the
                        // only remaining node opens outside this post handler.
                        MApplication.Instance.PostponeExecuteInUI(() =>
                        {
                            NodeSelected(ActiveNodes.First().NodeId);
                        });
                    }
                }
            };

            MApplication.Instance.Platform.ExecuteEvent(eventHandler);


        }
        /// <summary>
        /// Closes the current screen, steps the network back through NetworkManager, saves, and
        /// refreshes ActiveNodes. A single remaining node is reopened unless it is the start node.
        /// </summary>
        public void BackNode(bool fromApplicationBack)
        {
            try
            {
                MApplication.Instance.Platform.BackToPreviousScreen();
                NetworkManager.Back(Network, fromApplicationBack);
                SaveNetwork();
                ActiveNodes.Set(Network.GetActiveNodes().ToList());
                if ((ActiveNodes.Count == 1))
                {
                    var node = ActiveNodes.First();
                    if (!node.IsStart) NodeSelected(node.NodeId);
                }
            }catch(Exception e)
            {
                // Exceptions whose Source is "START" are logged by message only; every other
                // exception is logged in full. None is rethrown.
                if (e.Source == "START")
                {
                    Logger.error(e.Message);
                }
                else
                {
                    Logger.error(e);
                }
            }
        }
        /// <summary>
        /// Pops back to the node screen marker and shows the ignore page, whose view model gets
        /// this instance.
        /// </summary>
        public void OnIgnoreNetwork()
        {
            MApplication.Instance.Platform.BackToPreviousScreen(NodeViewModel.StackMarker, true);
            XScreen webScreenIgnore = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/networks/IgnoreNetwork.html", new IgnoreNetworkViewModel(this), null, IgnoreNetworkViewModel.StackMarker);
            XApplication.Instance.NavigateTo(webScreenIgnore, EvviRel.AppBase.Gui.NavigationType.Back);
        }
        /// <summary>
        /// Same navigation as OnIgnoreNetwork, but it opens the error feedback page.
        /// </summary>
        public void OnFeedBackNetwork()
        {
            MApplication.Instance.Platform.BackToPreviousScreen(NodeViewModel.StackMarker, true);
            XScreen webScreenFeedback = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/networks/FeedbackErrorNetwork.html", new ErrorFeedBackNetworkViewModel(this), null, ErrorFeedBackNetworkViewModel.StackMarker);
            XApplication.Instance.NavigateTo(webScreenFeedback, EvviRel.AppBase.Gui.NavigationType.Back);
        }
        /// <summary>
        /// Marks the network ignored with the given code, saves it, and then calls OnIgnore later
        /// on the UI thread with TaskStatus.Any.
        /// </summary>
        public void IgnoreNetwork(string abortCode)
        {
            Logger.info("Aborting network : " + Network.NetworkDt.NetworkProcessName + " code:" + abortCode);
            NetworkManager.IgnoreNetwork(Network, abortCode);
            SaveNetwork();
            if (OnIgnore != null)
            {
                MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    OnIgnore(Network.NetworkDt.NetworkStateId, TaskStatus.Any);
                });
            }
        }

        /// <summary>
        /// Persists the whole NetworkDt together with the task and transaction info; each state
        /// change in this class (finish, back, ignore, confirm) calls it.
        /// </summary>
        public void SaveNetwork()
        {
            Logger.info($"{this}.SaveNetwork x-------x");
            NetworkPersistency.Instance.SaveCurrentNetwork(_task, Network.NetworkDt, TransactionNetworkInfo);
        }
        /// <summary>
        /// Ids that are not in ActiveNodes are ignored. An open node screen is replaced, so at most
        /// one node screen stays on the stack.
        /// </summary>
        public void NodeSelected(int nodeId)
        {
            var node = ActiveNodes?.FirstOrDefault(n => n.NodeId == nodeId);
            if (node == null) return;

            if (MApplication.Instance.Platform.HasScreenByStackMarker(NodeViewModel.StackMarker))
            {
                MApplication.Instance.Platform.BackToPreviousScreen();
            }
            var nvm = MLApplication.MLInstance.MLViewModelFactory.CreateNetworkNodeViewModel(node, this);

            var webScreenNetworkNode = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/networks/NetworkNode.html", nvm, null, NodeViewModel.StackMarker);
            XApplication.Instance.NavigateTo(webScreenNetworkNode, EvviRel.AppBase.Gui.NavigationType.Back);

            // Back navigation from the node screen goes through BackNode(true), which closes the
            // screen itself and steps the network back.
            webScreenNetworkNode.ManualBack = () =>
            {
                BackNode(true);
                return false;
            };

            // The confirm callback is wired after navigation, so each confirmation on this node
            // screen goes to OnConfirmNode.
            nvm.Confirmed = OnConfirmNode;
        }

        public bool IsStarted()
        {
            return Network.IsActive;
        }

        /// <summary>
        /// A fork node records the chosen decision before it is completed, so Complete can follow
        /// the chosen branch. The save runs in the event's background step and Next in its post
        /// step, so the new state is stored before the UI moves on.
        /// </summary>
        private void OnConfirmNode(Model.Network.Node node, Model.Network.Node decision)
        {
            if (node.IsForkNode)
            {
                NetworkManager.SetDecision(node, decision);
            }
            NetworkManager.Complete(node);

            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null, (ev, param) =>
            {
                SaveNetwork();
                return EventResult.OK(null);
            },
            (ev, param) =>
            {
                Next();
            }));
        }

        public bool IsEnd()
        {
            return Network.IsCompleted;
        }
        public bool IsIgnored()
        {
            return Network.NetworkDt.Ignored;
        }

        /// <summary>
        /// One candidate value for a report field, with its display flags parsed from the mark's
        /// format part and a creation number used to order entries.
        /// </summary>
        public class FormResult
        {
            /// <summary>
            /// Shared by all instances and never reset, so Sequence gives a global creation order
            /// across every evaluation.
            /// </summary>
            private static int sequence = 0;

            private bool addTimeStamp;
            public bool AppendLine;
            private bool addNodeName;
            private bool addFieldName;
            public bool NewLine;

            public object Value;
            private string fieldName;
            public string NodeName;
            public DateTime? DateTime;
            public string OriginField;
            public long Sequence { get; set; }
            public FormResult(string fieldName, object value, string nodeName, string format, DateTime? dateTime, string originField)
            {
                this.fieldName = fieldName;
                Value = value;
                NodeName = nodeName;
                DateTime = dateTime;
                sequence++;
                Sequence = sequence;
                SetFormat(format);
                OriginField = originField;

            }

            /// <summary>
            /// Each flag is set when its letter appears anywhere in the string: T gives timestamp,
            /// A or J gives append, F gives field name and N gives node name. NewLine needs A
            /// without J. Example: ";A;T" sets timestamp, append and NewLine, while ";J" sets
            /// append with NewLine false. An empty format sets no flags.
            /// </summary>
            private void SetFormat(string format)
            {
                addTimeStamp = format.IndexOf("T") >= 0;
                AppendLine = (format.IndexOf("A") >= 0 || format.IndexOf("J") >= 0);
                addFieldName = format.IndexOf("F") >= 0;
                addNodeName = format.IndexOf("N") >= 0;
                if (AppendLine)
                {
                    // NewLine stays false unless AppendLine is set.
                    NewLine = (format.IndexOf("A") >= 0) && !(format.IndexOf("J") >= 0);
                }
            }

            /// <summary>
            /// Example: Value "abc", NodeName "Node name", field "X" and format ";N;F" give "abc
            /// [Node name] (X)". With T and a DateTime, the formatted time and two spaces go in
            /// front of the value.
            /// </summary>
            public string GetFormat()
            {
                string returnValue;
                returnValue = (addTimeStamp && DateTime.HasValue) ? DateTimeUtils.ToDateTime(DateTime.Value) + "  " + Value : Value.ToString();
                if (addNodeName)
                {
                    returnValue += " [" + NodeName + "]";
                }
                if (addFieldName)
                {
                    returnValue += " (" + fieldName + ")";
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Collects prefill entries only when the task has networks for destinationStatus. From
        /// each completed MNodeHistoryStatus, it takes the main and additional forms and passes
        /// every field that has a Mark and a non-null SubmitValue to Evaluate, in SortSeq order.
        /// With no task, no networks or no histories, PostProcess receives an empty map and returns
        /// an empty dictionary.
        /// </summary>
        public static Dictionary<string, object> GetCurrentNetworkReportEntries(MTask task, MOT.ViewModel.Report.IReportFieldCollection report, int destinationStatus)
        {
            Logger.info("NetworkViewModel : Get Metareport " + report.ReportTemplate.ReportName + " entries : " +
                        (task == null ? " Task is null" : " Task id : " + task.Id + " current state :" + task.Status.ToString()) + " DestinationStatus:" + destinationStatus);

            Dictionary<string, List<FormResult>> fieldMaps = new Dictionary<string, List<FormResult>>();
            //If not networks for the transaction and its state (task.status) no need to search upper states for networks
            if (task != null && TaskNetworksStorage.Instance.HasNetworks(task, destinationStatus))
            {
                var histories = NetworkPersistency.Instance.GetNetworksHistories(task, destinationStatus);
                if (histories != null)
                {
                    foreach (INodeHistory history in histories)
                    {
                        // History entries of any other type make nodeHistory null and add nothing.
                        var nodeHistory = history as MNodeHistoryStatus;
                        List<IForm> forms = new List<IForm>();
                        if (nodeHistory != null)
                        {
                            if (nodeHistory.Form != null)
                            {
                                forms.Add(nodeHistory.Form);
                            }
                            if (!nodeHistory.AdditionalForms.IsNullOrEmpty())
                            {
                                forms.AddRange(nodeHistory.AdditionalForms);
                            }
                            // The forms are gathered first, but a history with no form at all, or
                            // whose NewState is not COMPLETED, is skipped before any field is
                            // read.
                            if ((nodeHistory?.Form == null && nodeHistory.AdditionalForms.IsNullOrEmpty()) ||
                            !NodeState.COMPLETED.Name.Equals(nodeHistory.NewState))
                            {
                                continue;
                            }
                            foreach (IForm f in forms)
                            {
                                foreach (var screen in f.Screens.OrEmptyIfNull())
                                {
                                    foreach (IFormField field in screen.Fields.OrderBy(x => x.SortSeq))
                                    {
                                        if (!field.Mark.IsNullOrEmpty() && field.SubmitValue != null)
                                        {
                                            // Every entry gets this same literal text, so an N
                                            // format appends " [Node name]" to the value.
                                            var nodeName = "Node name";
                                            
                                            Evaluate(nodeHistory.TimeStamp, nodeName, fieldMaps,field, field.Mark, report);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return PostProcess(fieldMaps);
        }

        /// <summary>
        /// Chooses JavaScript evaluation for marks with the "!JAVASCRIPT:" prefix (the prefix is
        /// removed) and plain mark evaluation otherwise. Any exception shows an info message and
        /// skips only this field, and the other fields go on.
        /// </summary>
        private static void Evaluate(DateTime? timeStamp, string nodeName, Dictionary<string, List<FormResult>> fieldMaps, IFormField field, string mark, MOT.ViewModel.Report.IReportFieldCollection report)
        {
            try
            {
                if (mark.StartsWith("!JAVASCRIPT:"))
                {
                    EvaluateJavaScript(timeStamp, nodeName, fieldMaps, field, mark.Substring("!JAVASCRIPT:".Length), report);
                }
                else
                {
                    EvaluateMark(timeStamp, nodeName, fieldMaps, field, mark, report);
                }
            }
            catch (Exception ex)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), "Problem on evaluate Field " + field?.FieldName + " in node:" + nodeName + " Mark: " + mark + " Value: " + field?.SubmitValue + ". Field Prefill is ignored!", MessageType.Info);
            }
        }

        /// <summary>
        /// Adds one entry to fieldMaps under the mark's field name, after @-key-@ placeholders are
        /// replaced with report field names.
        /// </summary>
        private static void EvaluateMark(DateTime? timeStamp, string nodeName, Dictionary<string, List<FormResult>> fieldMaps, IFormField field, string mark, MOT.ViewModel.Report.IReportFieldCollection report)
        {
            mark = ReplaceInternalNameCategory(mark, report);

            // Example: mark "Comment;A;T" gives markField "Comment" and markFormat ";A;T"; a mark
            // without ';', or one that starts with ';', is used whole as the field name with an
            // empty format.
            string markField = mark.IndexOf(';') > 0 ? mark.Substring(0, mark.IndexOf(';')) : mark;
            string markFormat = mark.IndexOf(';') > 0 ? mark.Substring(mark.IndexOf(';')) : "";

            string value = convertUsingFieldTypeFormat(field, field.SubmitValue.ToString());
            // A bracketed value is read as a LOV reference; if the lookup returns null, the raw
            // bracketed text is kept.
            if (value.IndexOf('[') >= 0)
            {
                //Is a list of values .. get text
                var txtValue = GetValueFromLov(value);
                if (txtValue != null)
                {
                    value = txtValue;
                }
            }
            // Date values that could not be converted arrive here as "" and are skipped.
            if (value.IsNullOrEmptyTrimmed())
            {
                Logger.info("Skip prefill of Field: " + markField + " value is " + value);
                return;
            }
            List<FormResult> result = null;
            if (!fieldMaps.TryGetValue(markField, out result))
            {
                result = new List<FormResult>();
                fieldMaps.Add(markField, result);
            }

            FormResult formResult = new FormResult(markField, value, nodeName, markFormat, timeStamp, field.FieldName);
            result.Add(formResult);
            Logger.info("Evaluate field " + field.FieldName + " (" + field.Label + ") from node " + nodeName + ". Metareport field:" + markField + " adding result entry " + formResult.GetFormat());

        }
        /// <summary>
        /// Date, Datetime and TimeSpan values are read as positive Java epoch milliseconds and
        /// formatted as a date, date plus time, or time. A non-numeric value or one that is zero or
        /// less gives "", and other field types pass through unchanged.
        /// </summary>
        private static string convertUsingFieldTypeFormat(IFormField Field, string v)
        {
            string fieldType = Field.FieldType;
            if (fieldType == "Date" || fieldType == "Datetime" || fieldType == "TimeSpan")
            {
                long result;
                if (long.TryParse(v, out result) && result > 0)
                {
                    DateTime d = DateTimeUtils.FromJavaMillis(result);
                    if (fieldType == "Date")
                    {
                        return DateTimeUtils.ToDate(d);
                    }
                    else if (fieldType == "Datetime")
                    {
                        return DateTimeUtils.ToDate(d) + " " + DateTimeUtils.ToTime(d);
                    }
                    else if (fieldType == "TimeSpan")
                    {
                        return DateTimeUtils.ToTime(d);
                    }
                }
                return "";
            }
            return v;
        }
        /// <summary>
        /// Runs the mark script in a fresh Jint engine together with prepended helper functions
        /// that push strings of the form "[field]=value;format" into a global result array. Each
        /// pushed string is then parsed into a FormResult. Returns without adding anything for a
        /// null field or an empty script.
        /// </summary>
        public static void EvaluateJavaScript(DateTime? timeStamp, string nodeName, Dictionary<string, List<FormResult>> fieldMaps, IFormField field, string script, MOT.ViewModel.Report.IReportFieldCollection report)
        {

            if (field == null) return;
            if (script.IsNullOrEmpty()) return;
            script = ReplaceInternalNameCategory(script, report).Trim();

            Logger.info($"Executing Javascript for Node: {nodeName} Field:{field?.FieldName}\n" + script);
            var engine = new Jint.Engine();
            // Builds "Mastertype.Codetype" so that the selection helpers produce
            // "[Mastertype.Codetype.code]", the three-part form GetValueFromLov requires.
            string listLovNameMark = "var listlovname='" + field?.Mastertype + "." + field?.Codetype + "';";
            string[] initialResult = new string[] { };
            engine.SetValue("result", initialResult);
            // For a list value, the rewrites act only on the user script, because the helpers are
            // prepended afterwards. One setField or assignFieldFromLov call then pushes an entry
            // for each selected code.
            if (field.SubmitValue is List<string> valueList)
            {
                engine.SetValue("values", valueList.ToArray());
                script = script.Replace("setField", "setSelectedToField");
                script = script.Replace("assignFieldFromLov", "addFieldValuesFromLov");
            }
            else
            {
                // Brackets, '=' and ';' in the data are escaped so that they can't break the later
                // "[name]=value;format" parsing; unEscapeValue restores them after parsing.
                engine.SetValue("value", convertUsingFieldTypeFormat(field, escapeValue(field.SubmitValue)?.ToString()));
            }

            // A Combobox value is pushed as a LOV reference and turned into its text later. With a
            // list value, the earlier rewrite has already replaced each setField, so this replace
            // changes nothing.
            if (field.FieldType == "Combobox")
            {
                script = script.Replace("setField", "setTextToField");
            }


            // setSelectedToField and setTextToField default the format to 'A' and add ';A' when it
            // has neither A nor J, and addFieldValuesFromLov always adds ';A'. Entries from these
            // helpers therefore always append rather than replace.
            string scriptSetValue = (listLovNameMark + "function setField(fieldName,format) {result.push('['+fieldName+']='+value+(format!=null?';'+format:''))};" +
                "function assignField(fieldName,fieldValue,format) {result.push('['+fieldName+']='+fieldValue+(format!=null?';'+format:''))};" +
                "function assignFieldFromLov(fieldName,lovname,format) {result.push('['+fieldName+']=['+lovname+'.'+value+']'+(format!=null?';'+format:''))};" +
                "function assignFieldFromLovCode(fieldName,lovname,code,format) {result.push('['+fieldName+']=['+lovname+'.'+code+']'+(format!=null?';'+format:''))};" +
                "function addFieldValuesFromLov(fieldName,lovname,format) {\r\n" +
                                   "if (values == null) return;\r\n" +
                                   "for (i=0;i<values.length;i++) {\r\n " +
                                   "     result.push('['+fieldName+']=['+lovname+'.'+values[i]+']'+(format!=null?';A;'+format:';A'));\r\n" +
                                   "    };\r\n" +
                                "};" +
                                "Array.prototype.contains = function(elem) {for (var i in this) {  if (this[i] == elem) return true; } return false; };  function setSelectedToField(fieldName,format) {\r\n" +
                                    "if (values == null) return;\r\n" +
                                    "if (format == null) { \r\n" +
                                    "    format = 'A';\r\n" +
                                    "} \r\n" +
                                    "if (format.indexOf('A') < 0 && format.indexOf('J') < 0) {\r\n" +
                                    "  format += ';A';\r\n" +
                                    "}\r\n" +
                                    "for (var i = 0; i < values.length; i++) {\r\n " +
                                    "result.push('[' + fieldName + ']=[' + listlovname + '.' + values[i] + ']' + ';' + format);" +
                                    "}\r\n" +
                                "}" +
                                "function setTextToField(fieldName,format) {\r\n" +
                                    "if (format == null) { \r\n" +
                                    "    format = 'A';\r\n" +
                                    "} \r\n" +
                                    "if (format.indexOf('A') < 0 && format.indexOf('J') < 0) {" +
                                    "   format += ';A';" +
                                    "}\r\n" +
                                    "result.push('[' + fieldName + ']=[' + listlovname + '.' + value + ']' + ';' + format);" +
                                "};") + script;



            engine.Execute(scriptSetValue);


            // Own properties of a JS array include "length" alongside the indexed items, so that
            // key is skipped.
            var resultArray = engine.GetValue("result").AsObject();
            int index = 0;
            foreach (var item in resultArray.GetOwnProperties())
            {
                var jsValue = item.Value.Value;
                if (item.Key == "length")
                {
                    index++;
                    continue;
                }

                // Example: "[Comment]=abc;A" gives value "abc" (the text after '=' up to the first
                // ';'), markField "Comment" (the text between '[' and the ']' before '='), and
                // markFormat ";A".
                string[] val = jsValue.ToString().Split(';');
                string value = val[0].Substring(val[0].IndexOf('=') + 1);
                string markField = val[0].Substring(1, val[0].IndexOf('=') - 2);
                string markFormat = jsValue.ToString().IndexOf(';') > 0 ? jsValue.ToString().Substring(jsValue.ToString().IndexOf(';')) : "";
                // Example: "[Comment]=[M.C.x];A" leaves value "[M.C.x]", which is replaced by the
                // LOV text for code x.
                if (value.IndexOf('[') >= 0)
                {
                    //Is a list of values .. get text
                    value = GetValueFromLov(value);
                }

                if (value.IsNullOrEmptyTrimmed())
                {
                    Logger.info($"Skip prefill of Field: {markField} value is {value}  (RM#15204)");
                    continue;
                }
                // Unescaping happens after the LOV check, so brackets restored from the user data
                // are never read as a LOV reference.
                value = unEscapeValue(value);

                List<FormResult> result = null;
                fieldMaps.TryGetValue(markField, out result);
                if (result == null)
                {
                    result = new List<FormResult>();
                    fieldMaps.Add(markField, result);
                }

                FormResult formResult = new FormResult(markField, value, nodeName, markFormat, timeStamp, field.FieldName);
                result.Add(formResult);
                Logger.info($"Evaluate field: {field.FieldName} ({field.Label}) from node: {nodeName}. Metareport field:{markField} adding result entry: {formResult.GetFormat()}");

                index++;

            }
        }

        /// <summary>
        /// Non-string values are returned unchanged; string values have their four delimiter
        /// characters replaced with marker words.
        /// </summary>
        private static object escapeValue(object value)
        {
            var v = value as string;
            if (v == null) return value;
            v = v.Replace("[", "ESCAPE_SQUARE_BRACKET_LEFT");
            v = v.Replace("]", "ESCAPE_SQUARE_BRACKET_RIGHT");
            v = v.Replace("=", "ESCAPE_EQUAL");
            v = v.Replace(";", "ESCAPE_SEMICOLON");
            return v;
        }

        private static string unEscapeValue(object value)
        {
            var v = value?.ToString();
            if (v == null) return v;
            v = v.Replace("ESCAPE_SQUARE_BRACKET_LEFT", "[");
            v = v.Replace("ESCAPE_SQUARE_BRACKET_RIGHT", "]");
            v = v.Replace("ESCAPE_EQUAL", "=");
            v = v.Replace("ESCAPE_SEMICOLON", ";");
            return v;
        }

        /// <summary>
        /// Folds each field's entries, ordered by DateTime with null first and then by Sequence,
        /// into one value. An append entry joins the accumulated string with "\r\n" when its own
        /// NewLine is set and with " - " otherwise, or starts the string if none exists yet. A
        /// non-append entry replaces the result: the raw Value when nothing is accumulated as a
        /// string, and its formatted text otherwise. Example: ";A" entries "x" then "y" give
        /// "x\r\ny", and ";J" entries give "x - y".
        /// </summary>
        private static Dictionary<string, object> PostProcess(Dictionary<string, List<FormResult>> results)
        {
            Dictionary<string, object> returnMap = new Dictionary<string, object>();
            if (results == null || results.Keys == null || results.Keys.Count == 0)
            {
                return returnMap;
            }

            foreach (string fieldName in results.Keys)
            {
                List<FormResult> orderedList = null;
                results.TryGetValue(fieldName, out orderedList);

                if (orderedList == null || orderedList.Count == 0)
                {
                    continue;
                }
                orderedList = orderedList.OrderBy(x => x.DateTime).ThenBy(x => x.Sequence).ToList();
                object returnValue = null;

                Logger.info("Evaluate metareport Field: " + fieldName);

                foreach (FormResult fr in orderedList)
                {
                    Logger.info("Adding result of filed " + fr.OriginField + " node: " + fr.NodeName);

                    string s = returnValue as string;
                    if (fr.AppendLine)
                    {
                        if (returnValue == null || s == null)
                        {
                            returnValue = fr.GetFormat();
                        }
                        else
                        {
                            returnValue = returnValue + (fr.NewLine ? "\r\n" : " - ") + fr.GetFormat();
                        }
                    }
                    else
                    {
                        if (s == null)
                        {
                            returnValue = fr.Value;
                        }
                        else
                        {
                            returnValue = fr.GetFormat();
                        }
                    }
                }
                // Fields whose fold ends as null are left out of the returned dictionary.
                if (returnValue != null)
                {
                    returnMap.Add(fieldName, returnValue);
                }
                Logger.info("Mark:" + fieldName + " Processed value:" + (returnValue != null ? returnValue.ToString() : null));
            }

            return returnMap;
        }

        /// <summary>
        /// Takes the text between the first '[' and the last ']' and requires exactly three
        /// dot-separated parts. Example: "[M.C.x]" looks up LOV ("M","C") and returns the text for
        /// code "x". Other shapes, or any exception, are logged and give null.
        /// </summary>
        private static string GetValueFromLov(string value)
        {
            try
            {
                value = value.Substring(value.IndexOf('[') + 1, value.LastIndexOf(']') - value.IndexOf('[') - 1);
                var paramValues = value.Split('.');
                if (paramValues.Length != 3)
                {
                    Logger.error("NetworkExecutor LOV NOT VALID:" + value);
                    return null;
                }
                return MLApplication.MLInstance.LOVManager.GetTextFromCode(MLApplication.MLInstance.LOVManager.GetLov(paramValues[0], paramValues[1]), paramValues[2]);
            }
            catch (Exception ex)
            {
                Logger.error("NetworkExecutor LOV NOT FOUND:" + value);
                Logger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// Replaces each "@-key-@" with the name of the report field whose DictionaryKey is key.
        /// Example: "@-k1-@;A" becomes "Name1;A". A marker without '@' is returned unchanged, and
        /// an opening "@-" with no closing "-@" is logged.
        /// </summary>
        private static string ReplaceInternalNameCategory(string marker, MOT.ViewModel.Report.IReportFieldCollection report)
        {
            if (marker.IsNullOrEmpty() || marker.IndexOf('@') == -1) return marker; 
            
            while (true)
            {
                var initialCat = marker.IndexOf("@-", System.StringComparison.Ordinal);
                if (initialCat == -1) break;
                var beginOfMarker = marker.Substring(0, initialCat);
                marker = marker.Substring(initialCat + "@-".Length);
                var finalCat = marker.IndexOf("-@", System.StringComparison.Ordinal);
                if (finalCat == -1)
                {
                    //Error just ignore
                    Logger.error("ReplaceInternalNameCategory : Error final @ not found");                    
                }
                else
                {

                    var endOfMarker = marker.Substring(finalCat + "-@".Length);
                    var internalName = TraslateToInternal(marker.Substring(0, finalCat), report);
                    marker = beginOfMarker + internalName + endOfMarker;
                }
            }
            return marker;
        }

        /// <summary>
        /// With no report, the identifier is returned unchanged; with no matching field it becomes
        /// "NO_FOUND_MR_FIELD_" plus the identifier, so "a:b" gives "NO_FOUND_MR_FIELD_a_b".
        /// </summary>
        private static string TraslateToInternal(string internalIdentifier, MOT.ViewModel.Report.IReportFieldCollection report)
        {

            if (report == null)
            {
                Logger.info("Can't traslate internal name: No Metareport!");
                return internalIdentifier;
            }
            var mr = report.ReportFields.FirstOrDefault(e => e.DictionaryKey.Equals(internalIdentifier));
            if (mr == null)
            {
                return "NO_FOUND_MR_FIELD_" + internalIdentifier.Replace(':', '_');
            }
            return mr.Name;
        }
    }

}
