/*
 * Marks any code target, any number of times, with a Type and an untyped SubType value, both
 * settable after construction.
 */
using MOT.ViewModel;
using System;
using System.Linq;

namespace MOT.ViewModel.MainMenu
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class MainMenuCommandAttribute : Attribute
    {

        public Type Type { get; set; }
        public object SubType { get; set; }

        public MainMenuCommandAttribute()
        {
            
        }
    }
}
