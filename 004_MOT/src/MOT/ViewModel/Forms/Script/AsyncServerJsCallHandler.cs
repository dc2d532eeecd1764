/*
 * Callback that takes a handler name and a variable number of arguments.
 */
namespace MOT.ViewModel.Forms.Script
{
    public delegate void AsyncServerJsCallHandler(string handler, params object[] args);
}
