/*
 * Converts a response of type T into an object array; T is contravariant.
 */
namespace MOT.ViewModel.Forms.Script
{
    public delegate object[] JmsResponseConverterHandler<in T>(T response);
}
