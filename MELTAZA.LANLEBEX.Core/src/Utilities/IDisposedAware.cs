/*
 * Extends IDisposable with an IsDisposed flag that callers can query.
 */
using System;

namespace MELTAZA.LANLEBEX.Core.Utilities
{
	public interface IDisposedAware : IDisposable
	{
		bool IsDisposed { get; }
	}
}
