/*
 * Requires a settable string kouId on each item of an observable collection.
 */
namespace AppBase.Utils;

public interface IObservableCollectionItem
{
	string kouId { get; set; }
}
