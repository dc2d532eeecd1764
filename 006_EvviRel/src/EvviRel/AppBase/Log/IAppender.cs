/*
 * Log output target; error is overloaded to accept either text or an exception.
 */
using System;

namespace EvviRel.AppBase.Log
{
	public interface IAppender
	{
		void warn( String message );

		void info( String message );

		void error( String message );

		void error( Exception e );

		void infoHuge(String message);


	}
}
