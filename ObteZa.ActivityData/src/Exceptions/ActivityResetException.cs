/*
 * Caught by the service, which then skips that device's entry for the frame.
 */
using System;

namespace ObteZa.ActivityData.Exceptions
{
	public class ActivityResetException : Exception
	{
	}
}
