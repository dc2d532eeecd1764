/*
 * Holds one named list of favourite keys as a single comma-separated string, loaded from and saved
 * to a personal text entry through PersonalTextHelper. AddFavouriteKey and RemoveKey edit the
 * in-memory string and save unless save is false, in which case Save must be called later. Save
 * adds a new entry when none is loaded and otherwise updates the first one, then passes the new
 * value to the optional OnChanged callback. The constructor also calls OnChanged with the loaded
 * value.
 */
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes;
using MOT.Helpers;
using System;
using System.Linq;

namespace MOT.Managers
{
    public class FavouriteManager
    {
        private string _name;
        private string _value;
        private PersonalTextHelper _pth;

        public const string SERVICE_MASTER = "ADDON-SERVICE";
        public const string MATERIAL_MASTER = "MATERIAL_MASTER";
        private Action<string> OnChanged;

        public FavouriteManager(string name, Action<string> OnChanged = null)
        {
            _name = name;
            _pth = new PersonalTextHelper(name);
            // Only the first stored value is used. _value is null when nothing is stored.
            _value = _pth.GeValuesAsArray()?.FirstOrDefault();
            this.OnChanged = OnChanged;
            OnChanged?.Invoke(this._value);
        }

        public bool AddFavouriteKey(string key, bool save = true)
        {
            // Returns false without saving when the key is already one of the stored keys.
            if (_value != null && _value.Split(',').Contains(key))
                return false;

            // A null or empty value becomes just the key, so no leading comma appears. For
            // example, adding "c" to "a,b" gives "a,b,c".
            if (_value.IsNullOrEmpty())
                _value = key;
            else
                _value = _value + "," + key;

            if (save)
                Save();

            return true;
        }

        public bool RemoveKey(string key, bool save = true)
        {
            if (_value == null || !_value.Split(',').Contains(key))
                return false;

            // Pieces equal to the key and empty pieces are dropped, so no doubled commas remain:
            // removing "b" from "a,b,c" gives "a,c".
            var keys = _value.Split(',');
            _value = "";

            for (int i = 0; i < keys.Length; i++)
            {
                if (!keys[i].IsNullOrEmpty() && keys[i] != key)
                {
                    if (_value.IsNullOrEmpty())
                        _value = keys[i];
                    else
                        _value = _value + "," + keys[i];
                }
            }
            if (save)
                Save();

            return true;
        }

        public void Save()
        {
            MPersonalText p = _pth.mpt.FirstOrDefault();
            if (p == null)
            {
                // After the first add, the cached list is replaced by the new entry, so later
                // saves update that entry instead of adding another.
                Action<MPersonalText> AfterAddDone = (s) =>
                {
                    _pth.mpt.Clear();
                    _pth.mpt.Add(s);
                };

                _pth.Add(_name, _value, null, AfterAddDone);
            }
            else
            {
                _pth.Update(p.Id, _name, _value);
            }
            OnChanged?.Invoke(this._value);
        }

        /// <summary>
        /// Empties the value in memory. It returns false without persisting when no entry has been
        /// loaded or added. Unlike Save, it never calls OnChanged.
        /// </summary>
        public bool Clear()
        {

            _value = "";
            if (_pth.mpt.IsNullOrEmpty())
                return false;

            MPersonalText p = _pth.mpt.FirstOrDefault();
            _pth.Update(p.Id, _name, _value);

            return true;
        }

        public string GetValue()
        {
            return _value;
        }
    }
}
