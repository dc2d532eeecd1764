/*
 * A placeholder server-list entry. Its constructor sets both the name and the address to the
 * translated "Select entry" text.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Xml;
namespace MOT.ViewModel.Login
{
    [IgnoreAsBean]
    public class DefaultServerAddress : ServerAddress
    {
        public DefaultServerAddress()
        {
            this.Name = MApplication.Translate( "DefaultServerAddress", "Select entry" );
            this.Address = MApplication.Translate( "DefaultServerAddress", "Select entry" );
        }
    }
}
