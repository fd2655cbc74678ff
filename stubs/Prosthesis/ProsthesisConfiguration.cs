// Stands in for the configuration a real prosthesis holds: its modes, sliders and status values,
// and the three remote configuration XML files the app downloads, built from them in the shape
// the UNE driver's XmlParser reads (numbers as four hex digits).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Prosthesis
{
    public class Slider
    {
        public int Index;
        public string Code;
        public int Name;
        public int Unit;
        public int Type;
        public int Low;
        public int Hig;
        public int Min;
        public int Max;
        public int Stp;
        public int Act;
        public int Adj;

        /// <summary>
        /// The adjustment is an offset from the actual value, within Low..Hig, keeping the sum in
        /// Min..Max, in whole steps.
        /// </summary>
        public bool AcceptsAdjustment(int value)
        {
            return value >= Low && value <= Hig && AcceptsActual(Act + value) && value % Stp == 0;
        }

        public bool AcceptsActual(int value)
        {
            return value >= Min && value <= Max && (value - Min) % Stp == 0;
        }
    }

    /// <summary>
    /// A status value the app reads with "bi" and resets or toggles with ResetCommand.
    /// </summary>
    public class Status
    {
        public int Index;
        public int Name;
        public int Unit;
        public int DisplayMode;
        public string ResetCommand;
        public Func<byte[]> Value;
        public Action Reset;
    }

    public class Mode
    {
        public int Index;
        public int Name;
        public int[] Sliders;
        public int[] States;
    }

    public class ProsthesisConfiguration
    {
        public const int MuteIndex = 20;
        public const int BluetoothIndex = 23;
        public const int HeelHeightIndex = 5;
        public const int StepsIndex = 1;
        public const int ErrorIndex = 2;
        private const int SleepSliderIndex = 9;

        /// <summary>
        /// Texts by index: names of modes, sliders and states, units and labels.
        /// </summary>
        public string[] Texts =
        {
            "", "Standard", "Cycling", "Skiing", "Flexion resistance", "Extension resistance",
            "Stance sensitivity", "%", "Mute", "Bluetooth", "Heel height", "Steps", "Error", "soft", "firm"
        };

        public List<Slider> Sliders = new List<Slider>
        {
            new Slider { Index = 1, Code = "FR", Name = 4, Unit = 7, Low = -10, Hig = 10, Min = 0, Max = 100, Stp = 2, Act = 50 },
            new Slider { Index = 2, Code = "ER", Name = 5, Unit = 7, Low = -20, Hig = 20, Min = 0, Max = 100, Stp = 5, Act = 40 },
            new Slider { Index = 3, Code = "SS", Name = 6, Unit = 0, Low = -3, Hig = 3, Min = 1, Max = 9, Stp = 1, Act = 5 }
        };

        /// <summary>
        /// Three modes; the first also offers deep sleep through the sleep slider.
        /// </summary>
        public List<Mode> Modes = new List<Mode>
        {
            new Mode { Index = 0, Name = 1, Sliders = new[] { 1, 2, 3, SleepSliderIndex }, States = new[] { StepsIndex, ErrorIndex, MuteIndex, BluetoothIndex, HeelHeightIndex } },
            new Mode { Index = 1, Name = 2, Sliders = new[] { 1 }, States = new[] { StepsIndex, ErrorIndex, MuteIndex } },
            new Mode { Index = 2, Name = 3, Sliders = new[] { 2, 3 }, States = new[] { ErrorIndex, HeelHeightIndex } }
        };

        public List<Status> States = new List<Status>();

        /// <summary>
        /// Gives the mode two training sliders (type 1), which are switched on by adjusting them by
        /// their high offset.
        /// </summary>
        public void AddTrainingSliders(int modeIndex)
        {
            int name = Texts.Length;
            Texts = Texts.Concat(new[] { "Stance flexion training", "Swing extension training" }).ToArray();
            Sliders.Add(new Slider { Index = 4, Code = "TF", Name = name, Unit = 7, Type = 1, Low = 0, Hig = 20, Min = 0, Max = 100, Stp = 5, Act = 30 });
            Sliders.Add(new Slider { Index = 5, Code = "TE", Name = name + 1, Unit = 7, Type = 1, Low = 0, Hig = 20, Min = 0, Max = 100, Stp = 5, Act = 30 });
            Mode mode = Modes.First(m => m.Index == modeIndex);
            mode.Sliders = mode.Sliders.Concat(new[] { 4, 5 }).ToArray();
        }

        public string Name = "Simulated prosthesis";

        /// <summary>
        /// Structure and commands: the mode and slider commands, states, modes, sliders and icons.
        /// </summary>
        public byte[] RemoteXml0()
        {
            var root = new XElement("XML1",
                new XElement("Ver", "0102"),
                new XElement("XML01",
                    new XElement("MODES", Command("cm1", "bw"), Command("cm2", "bm")),
                    new XElement("SLIDERS", Command("cmo", "so"), Command("cmr", "sr"), Command("cma", "sa"),
                        Command("cmg", "sg"), Command("cms", "ss"))),
                new XElement("STATE", States.Select(s => new XElement("state", Hex("ind", s.Index), Hex("nam", s.Name),
                    Hex("unt", s.Unit), new XElement("cma", "bi"), new XElement("cmr", s.ResetCommand), Hex("mod", s.DisplayMode)))),
                new XElement("MODES", Modes.Select(m => new XElement("Modus", Hex("ind", m.Index), Hex("nam", m.Name),
                    new XElement("setgr", m.Sliders.Select(i => Hex("set", 0x0300 | i))),
                    new XElement("stagr", m.States.Select(i => Hex("sta", i)))))),
                new XElement("SLIDERS", Sliders.Select(s => new XElement("Slider", Hex("ind", s.Index), Hex("mod", s.Type),
                    Hex("nam", s.Name), Hex("unt", s.Unit), Hex("mil", 13), Hex("mal", 14))),
                    new XElement("Slider", Hex("ind", SleepSliderIndex), Hex("mod", 8))),
                new XElement("ICONS", Modes.Select(m => new XElement("Pictr", Hex("ind", m.Index), new XElement("con", Icon(m.Index))))));
            return Encoding.GetEncoding("Windows-1252").GetBytes(root.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// Texts, icon assignments, the mode order, and version, file count, language and name.
        /// </summary>
        public byte[] RemoteXml1()
        {
            var root = new XElement("XML2",
                new XElement("Ver", "0103"),
                new XElement("Cnt", "3"),
                new XElement("Lng", "en"),
                new XElement("Nam", Name),
                new XElement("STRGS", Texts.Select((t, i) => new XElement("string", Hex("ind", i), new XElement("txt", t)))),
                new XElement("ICASS", Modes.Select(m => new XElement("modus", Hex("ind", m.Index), Hex("piz", m.Index)))),
                new XElement("MODES", Modes.Select(m => Hex("mod", m.Index))));
            return Encoding.GetEncoding("Windows-1252").GetBytes(root.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// The sliders with their ranges and current values.
        /// </summary>
        public byte[] SlidersXml()
        {
            var root = new XElement("SLIDERS", Sliders.Select(s => new XElement("Slider", Hex("ind", s.Index),
                new XElement("nam", s.Code), Hex("low", s.Low), Hex("hig", s.Hig), Hex("min", s.Min), Hex("max", s.Max),
                Hex("stp", s.Stp), Hex("act", s.Act), Hex("adj", s.Adj))));
            return Encoding.UTF8.GetBytes(root.ToString(SaveOptions.DisableFormatting));
        }

        public static string Hex(int value)
        {
            return ((short)value).ToString("X4");
        }

        private static XElement Hex(string name, int value)
        {
            return new XElement(name, Hex(value));
        }

        private static XElement[] Command(string tag, string code)
        {
            return new[] { new XElement(tag, code), new XElement("ou" + tag[2], "0BB8") };
        }

        /// <summary>
        /// An 8 by 8 pictogram: width, height, then one byte per column; each mode a different
        /// number of bars.
        /// </summary>
        private static string Icon(int mode)
        {
            return "0808" + string.Concat(Enumerable.Range(0, 8).Select(c => c % 3 == 0 && c / 3 <= mode ? "FF" : "81"));
        }
    }
}
