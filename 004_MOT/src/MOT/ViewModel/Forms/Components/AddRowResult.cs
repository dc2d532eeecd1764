namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// Tells whether the add-row handler also handled the onAddRow event.
    /// </summary>
    public enum AddRowResult
    {
        // The implementation of the method add row
        //  add the row and manage the event onAddRow
        AddedFromHandler,
        // The implementation of the method add row
        //  add the row and does not manage the event onAddRow
        Added,
    }
}
