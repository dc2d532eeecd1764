using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.ViewModel.Logistic
{
    /// <summary>
    /// A row of NewReturnMaterialViewModel: MReturnedMaterial with its validity.
    /// </summary>
    public class MCustomReturnedMaterial : MReturnedMaterial
    {
        /// <summary>
        /// A positive quantity and the serial number, batch number and split value that the
        /// material is managed by (the rules of EditReturnedMaterialViewModel.CheckMaterial).
        /// </summary>
        public bool IsValid => MaterialMaster != null && Quantity > 0
            && (!MaterialMaster.SerialNumberManaged || !string.IsNullOrEmpty(SerialNr))
            && (!MaterialMaster.BatchNrManaged || !string.IsNullOrEmpty(BatchNumber))
            && (!MaterialMaster.SplitValueManaged || !string.IsNullOrEmpty(SplitValue));
    }
}
