namespace MOT.ViewModel.Forms.Components
{
    public partial class UIScreen
    {
        /// <summary>Locks (or unlocks) every field and table of the screen.</summary>
        public void MakeReadOnly(bool readOnly = true)
        {
            foreach (var field in Fields)
            {
                field.MakeReadOnly(readOnly);
            }
            foreach (var table in Tables)
            {
                table.MakeReadOnly(readOnly);
            }
        }
    }
}
