/*
 * Combo list that narrows its list of values to entries starting with the typed text, matching on
 * entry text, on code, or on both, depending on the two flags. Setting Filter rebuilds
 * FilteredListLOV, whose setter sorts by text. When only one entry remains, its code is selected
 * automatically. A change of the base list resets the filtered list to the full list.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.CompilerServices;
using MOT.Communication.Datatypes.Lov;
using MOT.ViewModel.Utility;
using MOT.Communication.Datatypes.Task;
using AppbaseX = EvviRel.AppBase.X;
using EvviRel.AppBase.Utils;
using Appbase= EvviRel.AppBase;

namespace EvveTra.ViewModel.Utility
{
    public class WCFilteredComboInfo : ComboInfo
    {
        private bool _filterSearchInText;
        private bool _filterSearchInCode;
        private string _filter;
        private List<MLOVEntry> _filterefListLOV;

        public bool FilterSearchInText
        {
            get => _filterSearchInText;
            set => SetProperty(ref _filterSearchInText, value, nameof(FilterSearchInText));
        }

        public bool FilterSearchInCode
        {
            get => _filterSearchInCode;
            set => SetProperty(ref _filterSearchInCode, value, nameof(FilterSearchInCode));
        }

        /// <summary>
        /// Use it to match with code or text and filter the list of Entry.
        /// </summary>
        public String Filter
        {
            get => _filter;
            set
            {
                List<MLOVEntry> tmpFiltered = new List<MLOVEntry>();
                // An empty filter shows the full list. With both flags off, any non-empty filter
                // gives an empty list.
                if (value.IsNullOrEmpty())
                {
                    tmpFiltered = ListLOV;
                }
                else
                {
                    if (FilterSearchInText)
                    {
                        // The prefix match ignores case through ToUpper, so filter "ab" matches
                        // text "Abc" but not "xAb".
                        tmpFiltered.AddRange(ListLOV.FindAll(le => le.Text.ToUpper().StartsWith(value.ToUpper())));
                    }

                    if (FilterSearchInCode)
                    {
                        // An entry matching on both text and code is added only once.
                        tmpFiltered.AddRange(ListLOV.FindAll(le => le.Code.ToUpper().StartsWith(value.ToUpper())
                            && !tmpFiltered.Contains(le)));
                    }
                }

                FilteredListLOV = tmpFiltered;
                if (FilteredListLOV.Count == 1)
                {
                    // Selects by code. With several matches, or none, the previous selection is
                    // left unchanged.
                    SelectedEntry = FilteredListLOV[0].Code;
                }

                // The filter value is stored only after the list and the selection have been
                // updated.
                SetProperty(ref _filter, value, nameof(Filter));
            }
        }

        public List<MLOVEntry> FilteredListLOV
        {
            get => _filterefListLOV;
            set
            {
                // Sorts the given list in place by ordinal text order. When that list is ListLOV
                // itself, ListLOV gets reordered too.
                value.Sort((w1, w2) => string.CompareOrdinal(w1.Text, w2.Text));
                SetProperty(ref _filterefListLOV, value, nameof(FilteredListLOV));
            }
        }

        protected override void OnListLOVChange()
        {
            base.OnListLOVChange();

            FilteredListLOV = ListLOV;
        }
    }
}
