/*
 * Builds a UneDevice from two remote XML documents and a sliders XML document. Localised strings
 * from the second document are loaded first, so every later name and label can resolve through
 * GetText. Sliders are created from the sliders document and then labelled from the first
 * document, which also supplies states and modes. Modes refer to sliders and states by index, so
 * these steps must keep this order. The second document then assigns icons, chooses which modes
 * are exposed, and supplies version, count, language and name. The byte overload decodes the raw
 * bytes and delegates to the string overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;
using Mode = MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model.Mode;
using State = MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model.State;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Parser
{
    public class XmlParser
    {
        /// <summary>
        /// These command strings and state indices identify special states. IsMuteState,
        /// IsBluetoothToggleState and IsHeelHeightState compare them against a state's reset
        /// command and index.
        /// </summary>
        private static readonly String MUTE_MODE_INDICATOR_STATE = "bs";
        private static readonly String COMMANDS_INDICATOR_STATE = "bj";
        private static readonly int    NEWMUTE_INDEX = 20;
        private static readonly int    BT_TOGGLE_INDEX = 23;
        private static readonly String COMMANDS_INDICATOR_HEELHEIGHT = "bu";

        /// <summary>
        /// Any parse error, a repeated index in strings, icons, sliders, states or modes, or a
        /// missing Ver, Cnt, XML01/MODES or XML01/SLIDERS element makes this throw rather than
        /// return a partial device.
        /// </summary>
        public static UneDevice CreateFromXml(string remoteXml1, string remoteXml2, string slidersXml)
        {
            var xml1 = XDocument.Parse(remoteXml1);
            var xml2 = XDocument.Parse(remoteXml2);
            var xml3 = XDocument.Parse(slidersXml);
            var result = new UneDevice();

            // The original texts are kept on the result next to the parsed model.
            result.RemoteXml1 = remoteXml1;
            result.RemoteXml2 = remoteXml2;
            result.SlidersXml = slidersXml;

            var localisationText = new Dictionary<int, String>();
            // Each string entry's hex index keys its text, and a repeated index makes Add throw.
            foreach (var stringEntryElement in xml2.Descendants("STRGS").Descendants("string"))
            {
                var indexString = XmlParser.GetElementValue(stringEntryElement.Element("ind"));
                var textString = XmlParser.GetElementValue(stringEntryElement.Element("txt"));
                localisationText.Add(DataConverter.Unsigned16BitHexToInt(indexString), textString);
            }

            Dictionary<int, PictogramImage> allIconsDictionary = new Dictionary<int, PictogramImage>();
            // Icons that PictogramFromBytes returns as null are skipped, so AllIcons may have gaps
            // in its keys.
            foreach (var pictrElement in xml1.Descendants("ICONS").Descendants("Pictr"))
            {
                var indexString = XmlParser.GetElementValue(pictrElement.Element("ind"));
                var imageDataString = XmlParser.GetElementValue(pictrElement.Element("con"));
                PictogramImage image = DataConverter.PictogramFromBytes(DataConverter.HexStringToBytes(imageDataString));
                if (image != null)
                    allIconsDictionary.Add(DataConverter.Unsigned16BitHexToInt(indexString), image);
            }
            result.AllIcons = allIconsDictionary;

            var allSlidersDictionary = new Dictionary<int, Slider>();
            // Every Slider element anywhere in the sliders document becomes one entry. Missing
            // numeric elements become -1 through the parse helpers.
            foreach (var sliderElelement in xml3.Descendants("Slider"))
            {
                Slider newSlider = new Slider();
                newSlider.Index = XmlParser.ParseUnsigned16BitHexElement(sliderElelement.Element("ind"));
                newSlider.Low = XmlParser.ParseSigned16BitHexElement(sliderElelement.Element("low"));
                newSlider.Hig = XmlParser.ParseSigned16BitHexElement(sliderElelement.Element("hig"));
                newSlider.Min = XmlParser.ParseSigned16BitHexElement(sliderElelement.Element("min"));
                newSlider.Max = XmlParser.ParseSigned16BitHexElement(sliderElelement.Element("max"));
                newSlider.Stp = XmlParser.ParseSigned16BitHexElement(sliderElelement.Element("stp"));
                newSlider.Act = XmlParser.ParseSigned16BitHexElement(sliderElelement.Element("act"));
                newSlider.Adj = XmlParser.ParseSigned16BitHexElement(sliderElelement.Element("adj"));
                newSlider.Code = XmlParser.GetElementValue(sliderElelement.Element("nam"));
                allSlidersDictionary.Add(newSlider.Index, newSlider);
            }
            result.AllSliders = allSlidersDictionary;

            // -1 means no sleep slider was found. Set indices are masked to 0..255 below, so -1
            // never matches them.
            var deepSleepSliderIndex = -1;
            var slidersElement = xml1.Descendants("SLIDERS").Descendants("Slider");
            foreach(var sliderElement in slidersElement)
            {
                int index = XmlParser.ParseUnsigned16BitHexElement(sliderElement.Element("ind"));
                // The mod value is compared with SliderType.Sleep and otherwise stored as the
                // slider's Type.
                int stype = XmlParser.ParseUnsigned16BitHexElement(sliderElement.Element("mod"));
                // A sleep slider is not a setting; it only marks deep sleep support, and its
                // index is kept so modes can flag it.
                if(stype == (int)SliderType.Sleep)
                {
                    // Deep Sleep slider.
                    result.DeepSleep = true;
                    deepSleepSliderIndex = index;
                }
                else
                {
                    Slider s;
                    // Only sliders already created from the sliders document get names and labels.
                    // Entries here with no match are ignored, because TryGetValue leaves s null.
                    allSlidersDictionary.TryGetValue(index, out s);
                    if(s != null)
                    {
                        // GetText returns null when the index is unknown, including the -1 that a
                        // missing element produces.
                        s.Name = GetText(XmlParser.ParseUnsigned16BitHexElement(sliderElement.Element("nam")), localisationText);
                        s.Type = stype;
                        int unitindex = XmlParser.ParseUnsigned16BitHexElement(sliderElement.Element("unt"));
                        s.UnitLabel = GetText(unitindex, localisationText);
                        int minlabel = XmlParser.ParseUnsigned16BitHexElement(sliderElement.Element("mil"));
                        s.MinLabel = GetText(minlabel, localisationText);
                        int maxlabel = XmlParser.ParseUnsigned16BitHexElement(sliderElement.Element("mal"));
                        s.MaxLabel = GetText(maxlabel, localisationText);
                    }
                }
            }

            // States are keyed by index for lookup by the mode groups below.
            var allStates = new Dictionary<int, State>();
            var statesElements = xml1.Descendants("STATE").Descendants("state");
            foreach(var stateElement in statesElements)
            {
                State s = new State();
                s.Index = XmlParser.ParseUnsigned16BitHexElement(stateElement.Element("ind"));
                s.Name = GetText(XmlParser.ParseUnsigned16BitHexElement(stateElement.Element("nam")), localisationText);
                s.Unit = GetText(XmlParser.ParseUnsigned16BitHexElement(stateElement.Element("unt")), localisationText);
                s.GetCmd = CreateCommand(stateElement, "cma", "oua");
                // The state's index is sent as a one-byte parameter. In the default unchecked
                // context, an index such as 0x0114 keeps only 0x14.
                s.GetCmd.Parameter = new byte[] { (byte)s.Index };
                s.ResetCmd = CreateCommand(stateElement, "cmr", "our");
                s.ResetCmd.Parameter = new byte[] { (byte)s.Index };
                // A missing mod element gives -1, which is cast to the enum unchanged.
                s.DisplayMode = (State.DisplayModes)XmlParser.ParseUnsigned16BitHexElement(stateElement.Element("mod"));
                // One state with the ErrorState display mode is enough to mark the device as
                // supporting operating-state reporting.
                if (IsDedicatedErrorState(s))
                    result.SupportsOperatingState = true;

                allStates.Add(s.Index, s);
            }
            result.AllStates = allStates;

            /**** Parse the modes. ****/

            var allModesDict = new Dictionary<int, Mode>();
            var modesElements = xml1.Descendants("MODES").Descendants("Modus");
            foreach (var modeElement in modesElements)
            {
                Mode m = new Mode();
                m.Index = XmlParser.ParseUnsigned16BitHexElement(modeElement.Element("ind"));

                m.Name = GetText(XmlParser.ParseUnsigned16BitHexElement(modeElement.Element("nam")), localisationText);

                /* Parse the slider group. */
                m.Sliders = new List<Slider>();
                foreach(var setElement in modeElement.Descendants("setgr").Descendants("set"))
                {
                    // The set element's own text is the index, not a child element.
                    int index = XmlParser.ParseUnsigned16BitHexElement(setElement);
                    // Example: 0x0105 & 0xff gives 5, which is then looked up.
                    index &= 0xff; // Remove mask byte
                    // The deep sleep slider only sets the mode's flag and is never added to
                    // Sliders. Indices with no known slider are dropped.
                    if(index == deepSleepSliderIndex)
                    {
                        m.DeepSleep = true;
                    }
                    else if(allSlidersDictionary.ContainsKey(index))
                    {
                        Slider matchingSlider = allSlidersDictionary[index];
                        m.Sliders.Add(matchingSlider);
                    }
                }

                /* Parse the states group. */
                m.States = new List<State>();
                foreach (var stateElement in modeElement.Descendants("stagr").Descendants("sta"))
                {
                    // Indices that are not in allStates are skipped.
                    int index = XmlParser.ParseUnsigned16BitHexElement(stateElement);
                    if (allStates.ContainsKey(index))
                    {
                        State s = allStates[index];
                        // Special states are tested in the order mute, Bluetooth toggle, heel
                        // height. A match sets the mode's flag and the device-wide state instead
                        // of adding it to States. Only unmatched states become ordinary mode
                        // states.
                        if(IsMuteState(s))
                        {
                            m.Mute = true;
                            result.MuteState = s;
                        }
                        else if (IsBluetoothToggleState(s))
                        {
                            m.DeactivateBluetooth = true;
                            result.BluetoothToggleState = s;
                        }
                        else if (IsHeelHeightState(s))
                        {
                            m.Heelheight = true;
                            result.HeelheightState = s;
                        }
                        else
                        {
                            m.States.Add(s);
                        }
                    }
                }

                // A repeated mode index makes Add throw.
                allModesDict.Add(m.Index, m);
            }

            // Parse the icon assigments
            foreach(var modeItem in xml2.Descendants("ICASS").Descendants("modus"))
            {
                // Each ICASS entry gives its icon index to the mode with the same index. Modes
                // without an entry keep the int default 0, and entries for unknown modes change
                // nothing.
                int modeIndex = XmlParser.ParseUnsigned16BitHexElement(modeItem.Element("ind"));
                int iconIndex = XmlParser.ParseUnsigned16BitHexElement(modeItem.Element("piz"));
                // Find and assign the icon index.
                foreach(KeyValuePair<int, Mode> kvp in allModesDict)
                {
                    if(modeIndex == kvp.Key)
                        kvp.Value.IconIndex = iconIndex;
                }
            }

            // Parse the icon assigments again
            foreach (var modeItem in xml2.Descendants("ICASS").Descendants("modus"))
            {
                int modeIndex = XmlParser.ParseUnsigned16BitHexElement(modeItem.Element("ind"));
                int iconIndex = XmlParser.ParseUnsigned16BitHexElement(modeItem.Element("piz"));
                // Find and assign the icon index.
                foreach (KeyValuePair<int, Mode> kvp in allModesDict)
                {
                    if (modeIndex == kvp.Key)
                        kvp.Value.IconIndex = iconIndex;
                }
            }

            // Parse the mode group from within the second information page
            IEnumerable<XElement> modesElements2;
            // MODESV2 is preferred whenever it exists in the second document. Otherwise the MODES
            // list is used.
            if (xml2.Descendants("MODESV2").Any())
            {
                modesElements2 = xml2.Descendants("MODESV2").Descendants("mod");
            }
            else
            {
                modesElements2 = xml2.Descendants("MODES").Descendants("mod");
            }

            result.Modes = new Dictionary<int, Mode>();
            // Only modes listed here reach result.Modes. A listed index not defined in the first
            // document throws KeyNotFoundException, and a repeated one throws from Add.
            foreach (var modItem in modesElements2)
            {
                int index = XmlParser.ParseUnsigned16BitHexElement(modItem);
                result.Modes.Add(index, allModesDict[index]);
            }

            // Add the information sent by the XML1.
            result.Xml1Version = xml1.Descendants("Ver").First().Value;
            // Both mode commands come from the first MODES element under XML01, each pairing a
            // command tag with its timeout tag.
            result.ModesSwitchCmd = CreateCommand(xml1.Descendants("XML01").Descendants("MODES").First(), "cm1", "ou1");
            result.ModesGetCmd = CreateCommand(xml1.Descendants("XML01").Descendants("MODES").First(), "cm2", "ou2");

            /* Slider commands */
            result.SlidersAcceptCmd = CreateCommand(xml1.Descendants("XML01").Descendants("SLIDERS").First(), "cmo", "ouo");
            // All slider commands read tag pairs from the first SLIDERS element under XML01. A
            // missing command tag leaves Cmd null and a missing timeout tag gives -1.
            result.SlidersResetCmd = CreateCommand(xml1.Descendants("XML01").Descendants("SLIDERS").First(), "cmr", "our");
            result.SlidersSetTemporaryCmd = CreateCommand(xml1.Descendants("XML01").Descendants("SLIDERS").First(), "cmt", "out");
            result.SlidersGetActualCmd = CreateCommand(xml1.Descendants("XML01").Descendants("SLIDERS").First(), "cma", "oua");
            result.SlidersGetAdjustCmd = CreateCommand(xml1.Descendants("XML01").Descendants("SLIDERS").First(), "cmg", "oug");
            result.SlidersSetAdjustCmd = CreateCommand(xml1.Descendants("XML01").Descendants("SLIDERS").First(), "cms", "ous");

            // Add the information sent by the XML2.
            result.Xml2Version = xml2.Descendants("Ver").First().Value;
            result.Xml2Cnt = xml2.Descendants("Cnt").First().Value;
            // Lng is used only when exactly one exists, so zero or several fall back to LngV2,
            // whose absence makes First throw. Nam and NamV2 follow the same rule.
            if (xml2.Descendants("Lng").Count() == 1)
            {
                result.Language = xml2.Descendants("Lng").First().Value;
            }
            else
            {
                result.Language = xml2.Descendants("LngV2").First().Value;
            }
            if (xml2.Descendants("Nam").Count() == 1)
            {
                result.Name = xml2.Descendants("Nam").First().Value;
            }
            else
            {
                result.Name = xml2.Descendants("NamV2").First().Value;
            }

            return result;
        }

        /// <summary>
        /// Converts a missing element to null instead of throwing.
        /// </summary>
        private static String GetElementValue(XElement element)
        {
            if (element == null)
                return null;
            else
                return element.Value;
        }

        private static int ParseUnsigned8BitHexElement(XElement element)
        {
            if (element != null)
                return DataConverter.Unsigned8BitHexToInt(element.Value);
            else
                return -1;
        }

        private static int ParseSigned16BitHexElement(XElement element)
        {
            if (element != null)
                return DataConverter.Signed16BitHexToInt(element.Value);
            else
                return -1;
        }

        /// <summary>
        /// Returns -1 when the element is missing. Callers rely on this for absent indices, labels
        /// and timeouts.
        /// </summary>
        private static int ParseUnsigned16BitHexElement(XElement element)
        {
            if (element != null)
                return DataConverter.Unsigned16BitHexToInt(element.Value);
            else
                return -1;
        }

        /// <summary>
        /// The second document is first decoded with the false flag. It is decoded again with the
        /// true flag only when that text contains NamV2. The first document always uses false and
        /// the sliders document always uses true.
        /// </summary>
        public static UneDevice CreateFromXml(byte[] xml1, byte[] xml2, byte[] xmlSliders)
        {
            string xml1Text = DataConverter.BytesToText(xml1, false);
            string xml2Text = DataConverter.BytesToText(xml2, false);

            if (xml2Text.Contains("NamV2"))
            {
                // A very few non-Genium don't specify the correct encoding in the XML 2
                xml2Text = DataConverter.BytesToText(xml2, true);
            }

            string xmlSlidersText = DataConverter.BytesToText(xmlSliders, true);

            return CreateFromXml(xml1Text, xml2Text, xmlSlidersText);
        }

        /// <summary>
        /// Reads the count without parsing XML. The bytes are decoded as windows-1252 and the text
        /// of the first Cnt element is returned, or null when there is none.
        /// </summary>
        public static String ParseRemoteFileCount(byte[] xml)
        {
            string xml1Text = Encoding.GetEncoding("windows-1252").GetString(xml, 0, xml.Length);
            Match m = Regex.Match(xml1Text, "<Cnt>([^<]*)</Cnt>");
            if (m.Success)
            {
                return m.Groups[1].Value;
            }
            return null;
        }

        /// <summary>
        /// A reset command equal to the mute indicator counts as mute. So does the commands
        /// indicator at index NEWMUTE_INDEX. The same indicator at index BT_TOGGLE_INDEX is the
        /// Bluetooth toggle instead.
        /// </summary>
        private static bool IsMuteState(State state)
        {
            if (state.ResetCmd.Cmd.Equals(MUTE_MODE_INDICATOR_STATE))
                return true;

            // Currently used by new device that do not have a mute state but comands for the mute key
            if (state.ResetCmd.Cmd.Equals(COMMANDS_INDICATOR_STATE) && state.Index == NEWMUTE_INDEX)
                return true;

            return false;
        }

        private static bool IsBluetoothToggleState(State state)
        {
            return state.ResetCmd.Cmd.Equals(COMMANDS_INDICATOR_STATE) && state.Index == BT_TOGGLE_INDEX;
        }

        private static bool IsHeelHeightState(State state)
        {
            // Any state whose reset command equals the heel-height indicator qualifies, whatever
            // its index.
            return state.ResetCmd.Cmd.Equals(COMMANDS_INDICATOR_HEELHEIGHT);
        }

        private static bool IsDedicatedErrorState(State state)
        {
            return state.DisplayMode == State.DisplayModes.ErrorState;
        }

        private static bool IsOverheatingState(State state)
        {
            return state.DisplayMode == State.DisplayModes.Overtemperature;
        }

        /// <summary>
        /// element must not be null. A missing command tag leaves Cmd null, and a missing timeout
        /// tag gives Timeout -1.
        /// </summary>
        private static Command CreateCommand(XElement element, String commandTag, String timeoutTag)
        {
            Command result = new Command
            {
                Cmd = GetElementValue(element.Element(commandTag)),
                Timeout = XmlParser.ParseUnsigned16BitHexElement(element.Element(timeoutTag))
            };

            return result;
        }

        /// <summary>
        /// Returns null for an index that has no localised string.
        /// </summary>
        private static String GetText(int index, Dictionary<int, string> allStrings)
        {
            if (allStrings.ContainsKey(index))
                return allStrings[index];
            else
                return null;
        }
    }
}
