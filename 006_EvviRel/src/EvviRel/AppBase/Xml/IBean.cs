/*
 * Declares a contract for objects that report an entity class name string.
 */
namespace EvviRel.AppBase.Xml;

public interface IBean {
    string getJavaEntityClassName();
}
