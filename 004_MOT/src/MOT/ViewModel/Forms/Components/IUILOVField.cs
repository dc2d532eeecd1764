/*
 * Internal contract for fields that accept a custom list as an array of string dictionaries.
 */
namespace MOT.ViewModel.Forms.Components
{
    using System.Collections.Generic;

    internal interface IUILOVField
    {
        void setCustomLOV(Dictionary<string, string>[] lov);
    }
}
