/*
 * Pictogram width, height and jagged byte data, decoded from hex in XmlParser.
 */
namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model
{
    public class PictogramImage
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public byte[][] Data { get; set; }
    }
}
