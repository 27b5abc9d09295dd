
/*
 * Declares repeat, random, effect-mode and media-type enums. Image effects use the codes 0x03 and
 * 0xF003, while video effects use 0x01 and 0x02, so a mode's value does not carry over between the
 * two enums.
 */
namespace CoreLib
{
    public enum eumRepeatStatus
    {
        RepeatOff = 0,
        RepeatOne,
        RepeatAll
    }

    public enum eumRandomStatus
    {
        RandomOff = 0,
        RandomOn
    }

    public enum eumImgEffectMode
    {
        off = 0,
        Normal = 0x03, // Normal effect
        Demo = 0xF003 // Demonstrative effect
    }

    public enum eumVideoEffectMode
    {
        off = 0,
        Normal = 0x01, // Normal effect
        Demo = 0x02 // Demonstrative effect
    }

    public enum playType
    {
        video = 0,
        music,
        photo,
        doc,
        all
    }
}
