/*
 * Wraps a payload that is fixed at construction, plus a nullable cancellation token that callers
 * may set later.
 */
namespace EvviRel.AppBase
{
    public class MEvent
    {
        public System.Nullable<System.Threading.CancellationToken> CancellationToken { get; set; }

        public object Additional { get; private set; }

        public MEvent(object additional)
        {
            this.Additional = additional;
        }

    }
}
