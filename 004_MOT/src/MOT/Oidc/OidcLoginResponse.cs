/*
 * Holds the user name, profile and token of an OIDC login as bindable properties. Each setter
 * passes the new value and its backing field to BindableBase.SetProperty.
 */
using EvviRel.AppBase.Model;

namespace MOT.Oidc
{
    public class OidcLoginResponse : BindableBase
    {
        /// <summary>
        /// All three values stay null until they are assigned.
        /// </summary>
        private string _UserName = null;
        private string _Profile = null;
        private string _Token = null;

        public string UserName
        {
            get { return _UserName; }
            set
            {
                SetProperty(ref _UserName, value);
            }
        }

        public string Profile
        {
            get { return _Profile; }
            set
            {
                SetProperty(ref _Profile, value);
            }
        }

        public string Token
        {
            get { return _Token; }
            set
            {
                SetProperty(ref _Token, value);
            }
        }

    }
}
