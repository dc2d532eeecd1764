/*
 * Carries a list of multi-substitution results and an integer multiplier to event handlers.
 */
using System;
using System.Collections.Generic;
using EvveTra.Sql.SE;

namespace LordaTia.ViewModel
{
    public class MultiSubstitutionResultEventArgs:EventArgs
    {
        public List<QrMultiSubstitution> Materials;
        public int Multiplier;
    }
}
