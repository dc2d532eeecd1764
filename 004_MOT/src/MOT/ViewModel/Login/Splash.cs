namespace MOT.ViewModel.Login
{
    /// <summary>
    /// Values the start and settings pages write into their script conditions.
    /// </summary>
    public static class Splash
    {
        public static class JSFunctions
        {
            /// <summary>
            /// Up to this many server addresses the settings page lists them inline; with more it
            /// shows the button that opens the server choice dialog.
            /// </summary>
            public static int MaxElemAsList()
            {
                return 5;
            }
        }
    }
}
