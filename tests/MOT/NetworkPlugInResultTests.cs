using System.Collections.Generic;
using MOT.ContextMap;
using MOT.ViewModel.Networks.Adapter;
using Xunit;

namespace Tests.MOT
{
    public class NetworkPlugInResultTests
    {
        // A node keeps a plug-in's result in the network context under "<plug-in>_<node>"; the
        // network's scripts read it back through the PlugIn adapter by plug-in and node name.
        [Fact]
        public void ScriptReadsThePlugInResultOfItsNode()
        {
            var context = new Context();
            context.GetData("Scan_Start").Add("code", "4711");

            var plugIn = new MLPlugInsAdapterJS(context);

            Assert.Equal("4711", plugIn.getPlugInResult("Scan", "Start", "code"));
            Assert.Null(plugIn.getPlugInResult("Scan", "End", "code"));
        }

        private class Context : IContext
        {
            private readonly Dictionary<string, ContextData> _data = new Dictionary<string, ContextData>();

            public ContextData GetData() => GetData("");

            public ContextData GetData(string name)
            {
                if (!_data.TryGetValue(name, out var data))
                    _data[name] = data = new ContextData();
                return data;
            }

            public void Persist() { }
            public string ContextName() => "network";
            public void Erase() => _data.Clear();
        }
    }
}
