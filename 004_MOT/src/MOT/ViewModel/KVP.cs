/*
 * A value type holding one string key and one string value.
 */
namespace MOT.ViewModel
{
    public struct KVP
    {
        public string Key  { get; set; }
        public string Value { get; set; }
    }
    
}
