/*
 * Declares the choices for output colour depth, TIFF compression and the application type detected
 * for an input file, which the rendering code passes between classes.
 */
namespace msDorralioRender
{
    public enum ColourDepthType
    {
        Default,
        Format8bpp,
        Format4bpp,
        Format1bpp
    }

    public enum CompressionType
    {
        LZW,
        CCITT4,
        CCITT3,
        RLE,
        None
    }

    public enum SupportedApp
    {
        Unknown,
        Word97To2003,
        Wordx,
        Excel97To2003,
        Excelx,
        Powerpoint,
        Adobe,
        Visio,
        Imaging,
        Text,
        Html,
        MailMerge
    }
}
