/*
 * Models one device status value: the command to fetch it, an optional reset command, and how the
 * returned bytes are decoded and shown. ParseStatusGetCommandFeedback is the entry point: it
 * clears the previous result, dispatches on DisplayMode to one parser, which stores a number, text
 * or date in the private Value and Value2 slots and sets IsValidValue. ToString formats those
 * slots, so it reflects the most recent parse, and a failed parse shows a placeholder or empty
 * text.
 */
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using System;
using System.Collections.Generic;
using System.Text;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model
{

    public class State
    {
        /// <summary>
        /// The maximum length of the status value parsed from the device.
        /// </summary>
        public const byte MAX_STATUSVALUE_LENGTH = 34;

        /// <summary>
        /// Only TwoInts, OneInt, Text, Date and SignedByte have parsers; feedback for None, Box,
        /// List, ErrorState or Overtemperature always yields false, and ToString returns an empty
        /// string for them.
        /// </summary>
        public enum DisplayModes
        {
            None = -1, /*Not displayed*/
            TwoInts = 0, /* "WWWWh / ZZZZh" ergo:W / Z*/
            OneInt = 1, /* "WWWWh" ergo:W*/
            Text = 2, /* "text"*/
            Date = 3, /*"DD.MM.YYYY" (date fields)*/
            Box = 4, /*for operational states*/
            List = 5,

            SignedByte = 6, // displays value of 1 signed byte value ("-11dB")
            ErrorState = 7, //for error states
            Overtemperature = 8, //for overtemperature
        }

        public State()
        {
            InitializeParser();
        }

        public int Index { get; set; }
        public String Name { get; set; }
        public String Unit { get; set; }
        public Command GetCmd { get; set; }
        public Command ResetCmd { get; set; }
        public DisplayModes DisplayMode { get; set; }
        /// <summary>
        /// True only when both commands have non-empty codes and the codes differ; a reset command
        /// equal to the get command does not count.
        /// </summary>
        public bool Resetable
        {
            get
            {
                if ((GetCmd != null) && (GetCmd.Cmd != null)
                    && (GetCmd.Cmd.Length > 0) && (ResetCmd != null)
                    && (ResetCmd.Cmd != null) && (ResetCmd.Cmd.Length > 0)
                    && (!GetCmd.Cmd.Equals(ResetCmd.Cmd)))
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Empties both value slots and marks the value invalid; runs at construction and at the
        /// start of every parse.
        /// </summary>
        private void InitializeParser()
        {
            Value = null;
            Value2 = null;
            IsValidValue = false;
        }
        //parsed Values:
        private object Value { get; set; }
        /// <summary>
        /// Filled only by the second half of a TwoInts reply.
        /// </summary>
        private object Value2 { get; set; }
        public bool IsValidValue { get; set; }



        /// <summary>
        /// Examples: TwoInts 16 and 32 gives "16h / 32h"; OneInt 12 with Unit "V" gives "12 V";
        /// invalid TwoInts, OneInt or SignedByte gives "..."; invalid Text or Date gives "".
        /// </summary>
        public override String ToString()
        {
            var value = Value;
            var value2 = Value2;
            var mode = DisplayMode;

            switch (mode)
            {
                case DisplayModes.TwoInts:
                    if (IsValidValue)
                        return value.ToString() + "h / " + value2.ToString() + "h";
                    else
                        return "...";
                case DisplayModes.OneInt:
                case DisplayModes.SignedByte:
                    String unitString = (Unit != null) ? " " + Unit : "";
                    if (IsValidValue)
                        return value.ToString() + unitString;
                    else
                        return "...";

                case DisplayModes.Text:
                    if (IsValidValue)
                        return (String)value;
                    break;
                case DisplayModes.Date:
                    if (IsValidValue)
                        return ((DateTime)value).ToString("dd.MM.yyyy");
                    break;
            }

            return "";
        }


        /// <summary>
        /// Returns the new IsValidValue and leaves the parsed value in the private slots for
        /// ToString.
        /// </summary>
        public bool ParseStatusGetCommandFeedback(Byte[] feedback)
        {
            InitializeParser();
            DisplayModes mode = DisplayMode;
            Value = null;

            // Null feedback or mode None returns false with the slots already cleared.
            if (feedback == null || mode == DisplayModes.None)
                return false;

            switch (mode)
            {
                case DisplayModes.TwoInts:
                    IsValidValue = ParseTwoInts(feedback);
                    break;
                case DisplayModes.OneInt:
                    IsValidValue = ParseOneInt(feedback);
                    break;
                case DisplayModes.Text:
                    IsValidValue = ParseText(feedback);
                    break;
                case DisplayModes.Date:
                    IsValidValue = ParseDate(feedback);
                    break;
                case DisplayModes.SignedByte:
                    IsValidValue = ParseSignedByte(feedback);
                    break;
            }

            return IsValidValue;
        }

        private bool ParseText(byte[] feedback)
        {
            if (feedback == null)
                return false;
            try
            {
                // Encoding.UTF8 replaces malformed sequences instead of throwing, and every byte
                // is decoded, so trailing zero bytes become NUL characters in the text.
                Value = System.Text.Encoding.UTF8.GetString(feedback, 0, feedback.Length);
            }
            catch
            {
                return false;
            }
            return true;
        }

        private bool ParseSignedByte(byte[] feedback)
        {
            if (feedback == null)
                return false;
            // Exactly one byte is required; it is reinterpreted as two's complement, so 0xF5 gives
            // -11.
            if (feedback.Length == 1)
            {
                //SByte signed
                Value = (sbyte)feedback[0];
                return true;
            }
            return false;
        }

        private bool ParseDate(byte[] feedback)
        {
            if (feedback == null)
                return false;

            // Two layouts are accepted; every other length gives false.
            switch (feedback.Length)
            {
                case 4:
                    // On a little-endian platform this reads bytes 0 and 1 as a big-endian year,
                    // so 0x01, 0x02 gives 258; month is byte 2 and day byte 3.
                    Int16 valueYear = BitConverter.ToInt16(new byte[] { feedback[1], feedback[0] }, 0);
                    Value = DateSetToValue(feedback[3], feedback[2], valueYear);
                    return Value != null;
                case 5:
                    // Five-byte form: day fixed at 1, month from byte 3, year 2000 plus byte 4;
                    // bytes 0 to 2 are ignored.
                    Value = DateSetToValue(1, feedback[3], 2000 + feedback[4]);
                    return Value != null;
            }

            return false;
        }

        /// <summary>
        /// Returns null instead of throwing when the parts form no valid date, e.g. month 13 or day
        /// 0.
        /// </summary>
        private Object DateSetToValue(byte day, byte month, int year)
        {
            Object returnObject = null;
            try
            {
                returnObject = new DateTime(year, month, day);
            }
            catch { }

            return returnObject;
        }

        private bool ParseTwoInts(byte[] feedback)
        {
            if (feedback == null)
                return false;

            // Four bytes hold two little-endian 16-bit numbers, eight bytes two 32-bit numbers;
            // [0x10,0x00,0x20,0x00] gives Value 16 and Value2 32.
            switch (feedback.Length)
            {
                case 4: // WW ZZ
                    Byte[] value = new Byte[2];
                    value[0] = feedback[0];
                    value[1] = feedback[1];

                    // With a fixed length of 2 or 4 both calls succeed, so the second call's
                    // result stands for both halves.
                    ParseOneInt(value);

                    value[0] = feedback[2];
                    value[1] = feedback[3];

                    return ParseOneInt(value, true);

                case 8: // VVVV WWWW
                    Byte[] value2 = new Byte[4];
                    value2[0] = feedback[0];
                    value2[1] = feedback[1];
                    value2[2] = feedback[2];
                    value2[3] = feedback[3];

                    ParseOneInt(value2);

                    value2[0] = feedback[4];
                    value2[1] = feedback[5];
                    value2[2] = feedback[6];
                    value2[3] = feedback[7];

                    return ParseOneInt(value2, true);

            }

            return false;
        }

        /// <summary>
        /// Accepts 1, 2 or 4 bytes as an unsigned little-endian number, boxed as byte, ushort or
        /// uint; other lengths give false.
        /// </summary>
        private bool ParseOneInt(byte[] feedback, bool assignToValue2 = false)
        {
            if ((feedback == null) && (feedback.Length == 0))
                return false;

            // BitConverter uses platform byte order and the device bytes are taken as
            // little-endian, so big-endian platforms are refused outright.
            if (!BitConverter.IsLittleEndian)
                throw new NotSupportedException("This platform is not supported (Big Endian)!");

            switch (feedback.Length)
            {
                case 1:
                    Value = feedback[0];
                    return true;
                case 2:
                    AssignValue(BitConverter.ToUInt16(feedback, 0), assignToValue2);
                    return true;
                case 4:
                    AssignValue(BitConverter.ToUInt32(feedback, 0), assignToValue2);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Routes a parsed number to Value or, for the second half of a TwoInts reply, to Value2.
        /// </summary>
        private void AssignValue(object value, bool assignToValue2 = false)
        {
            if (assignToValue2)
                Value2 = value;
            else
                Value = value;
        }

        /// <summary>
        /// Changes the byte order within a given byte array
        /// </summary>
        /// <param name="byaSource">Source byte array to change</param>
        /// <returns>Changed byte array</returns>
        private static byte[] ChangeEndian(byte[] byaSource)
        {
            // Null or empty input yields an empty array rather than null; otherwise a reversed
            // copy, e.g. [1,2,3] gives [3,2,1].
            var byaToReturn = new byte[0];

            if (byaSource != null && byaSource.Length > 0)
            {
                var siLength = byaSource.Length;
                byaToReturn = new byte[siLength];
                int siCounter = 0;
                for (var siIndex = siLength - 1; siIndex >= 0; siIndex--)
                {
                    byaToReturn[siCounter++] = byaSource[siIndex];
                }
            }

            return byaToReturn;
        }


    }
}
