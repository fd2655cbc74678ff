/*
 * Builds a new Metronome for each Create call, exposed through IMetronomeFactory.
 */
using MELTAZA.LANLEBEX.Core.Timer;


namespace MELTAZA.LANLEBEX.Core.Droid.Timer
{
	public sealed class OBMetronomeFactory : IMetronomeFactory
	{
		public IMetronome Create() => new Metronome();
	}
}
