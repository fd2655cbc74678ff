/*
 * Plain data holder for one device's parsed description: version and name strings, int-keyed
 * dictionaries of modes, states, sliders and icons, the Command objects for mode and slider
 * operations, and a few specially referenced States. It has no logic; every reference starts null
 * until assigned.
 */
using System.Collections.Generic;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model
{
	/// <summary>
	///     Abstraction for the state of an UNE device
	/// </summary>
	public class UneDevice
	{

        public string Xml1Version { get; set; }
        public string  Xml2Version { get; set; }
        public string Xml2Cnt { get; set; }
        public string Name { get; set; }
		public string Language { get; set; }
		public Dictionary<int, Mode>	Modes { get; set; }

		/// <summary>
		/// Nothing here keeps the keys in step with each State's or Slider's Index property.
		/// </summary>
		public Dictionary<int, State> AllStates { get; set; }

		public Dictionary<int, Slider>	 AllSliders	{ get; set; }

		public Command ModesSwitchCmd { get; set; }
		public Command ModesGetCmd	  { get; set; }

		public Command SlidersAcceptCmd { get; set; }
		public Command SlidersResetCmd { get; set; }
		public Command SlidersSetTemporaryCmd { get; set; }
		public Command SlidersGetActualCmd { get; set; }
		public Command SlidersGetAdjustCmd { get; set; }
		public Command SlidersSetAdjustCmd { get; set; }

		public State MuteState { get; set; }
		public State BluetoothToggleState { get; set; }
        public State HeelheightState { get; set; }
        public bool DeepSleep { get; set; }

        public string RemoteXml1 { get; set; }
        public string RemoteXml2 { get; set; }
        public string SlidersXml { get; set; }

        public Dictionary<int, PictogramImage> AllIcons { get; set; }

        public bool SupportsOperatingState { get; set; }
    }
 }
