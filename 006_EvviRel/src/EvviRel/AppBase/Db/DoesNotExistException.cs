/*
 * Exception type with an optional message.
 */
using System;

namespace EvviRel.AppBase.Db
{
	public class DoesNotExistException : ApplicationException
	{
		public DoesNotExistException()
		{
		}

		public DoesNotExistException(string message) : base(message)
		{
		}
	}
}
