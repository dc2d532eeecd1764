using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.ViewModel.Logistic
{
    /// <summary>
    /// Adds no members to MReturnedMaterial.
    /// </summary>
    public class MCustomReturnedMaterial : MReturnedMaterial
    {
    }
}
