using EvviRel.AppBase.Model;

namespace MOT
{
    /// <summary>
    /// One server the app can log in to: a display name and its address. Comes from the app config
    /// (JSON) and is kept in the preferences; the login settings list them for selection.
    /// Entries are equal when name and address are equal, so the config's duplicates are dropped.
    /// </summary>
    public class ServerAddress : BindableBase
    {
        private string _name;
        private string _address;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value); }
        }

        /// <summary>
        /// Set in the app config: the first entry marked so is selected on start.
        /// </summary>
        public bool? MandatorySelected { get; set; }

        public override bool Equals(object obj)
        {
            return obj is ServerAddress other && other.Name == Name && other.Address == Address;
        }

        public override int GetHashCode()
        {
            return ((Name ?? "").GetHashCode() * 397) ^ (Address ?? "").GetHashCode();
        }

        public override string ToString() => $"{Name} ({Address})";
    }
}
