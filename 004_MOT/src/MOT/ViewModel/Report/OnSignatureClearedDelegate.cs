/*
 * Handler signature with a sender and EventArgs, in the standard .NET event pattern.
 */
namespace MOT.ViewModel.Report
{
    using System;

    public delegate void OnSignatureClearedDelegate(object sender, EventArgs e);
}
