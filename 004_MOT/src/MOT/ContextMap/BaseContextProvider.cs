using System.Collections.Generic;
using MOT.Storage;

namespace MOT.ContextMap
{
    /// <summary>
    /// A context kept in the temp entity storage under its name, so its data outlives a restart
    /// until it is erased.
    /// </summary>
    public class BaseContextProvider : IContext
    {
        public const string Category = "Context";

        private readonly string _name;
        private ContextData _data;

        public BaseContextProvider(string name)
        {
            _name = name;
        }

        public ContextData GetData()
        {
            if (_data == null)
            {
                _data = TempEntityStorage.Get<ContextData>(Category, _name, null) ?? new ContextData();
            }
            return _data;
        }

        /// <summary>
        /// The data kept under the name inside this context, created when missing.
        /// </summary>
        public ContextData GetData(string name)
        {
            var data = GetData().Get(name) as ContextData;
            if (data == null)
            {
                data = new ContextData();
                GetData().Add(name, data);
            }
            return data;
        }

        public void Persist()
        {
            TempEntityStorage.Set(Category, _name, GetData());
        }

        public string ContextName()
        {
            return _name;
        }

        public void Erase()
        {
            TempEntityStorage.Delete(_name, Category);
            _data = null;
        }
    }
}
