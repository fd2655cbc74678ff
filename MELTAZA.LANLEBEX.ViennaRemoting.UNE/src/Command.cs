/*
 * Holds one named device command with an optional raw byte parameter and a timeout; ToString shows
 * the name and marks a present parameter with an ellipsis.
 */
namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE
{
    public class Command
    {
        public Command()
        {
        }

        public Command(string command)
            : this()
        {
            this.Cmd = command;
        }

        public string Cmd { get; set; }

        public byte[] Parameter { get; set; }

        public int Timeout { get; set; }

        public override string ToString()
        {
            if (this.Cmd != null)
                return this.Cmd + (this.Parameter != null ? "..." : "");
            return base.ToString();
        }
    }
}
