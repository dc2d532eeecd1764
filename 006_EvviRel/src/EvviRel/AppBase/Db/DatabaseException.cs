/*
 * Defines the database error types: a base exception with a settable ErrorCode, one for a missing
 * entity whose message is built with MApplication.Translate from the entity and key, and one for
 * more than one matching record.
 */
using System;

namespace EvviRel.AppBase.Db
{
  public class DatabaseException : Exception
  {
    public DatabaseException(string message) : base(message)
    {}
    public DatabaseException(string message, Exception cause) : base(message, cause)
    {}

    public int ErrorCode { get; set; }
  }

  public class DoesNotExistException : DatabaseException
  {
    /// <summary>
    /// Uses the type's full name as the entity in the message.
    /// </summary>
    public DoesNotExistException(Type t, object key)
      : this(t.FullName, key)
    {}

    public DoesNotExistException(string entity, object key)
      : base(MApplication.Translate(
          "The entity {0} with key {1} does not exist.",
          "The entity {0} with key {1} does not exist.",
          new object[] { entity, key }))
    {}
  }

  public class MultipleRecordsFoundException : DatabaseException
  {
    public MultipleRecordsFoundException(string message, Exception cause)
      : base(message, cause)
    {}
  }
}
