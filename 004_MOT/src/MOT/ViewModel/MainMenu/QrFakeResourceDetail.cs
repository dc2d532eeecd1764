
/*
 * Declares an empty subclass of MOT.Sql.BaseClass that adds no members.
 */
namespace MOT.ViewModel.MainMenu
{
    public class QrFakeResourceDetail : MOT.Sql.BaseClass
    {       
    }
}
