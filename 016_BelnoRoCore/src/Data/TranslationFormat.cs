/*
 * Three formats named by the letter case of LANG, lang and Lang.
 */
namespace BelnoRo.Core.Data
{
    public enum TranslationFormat: int
    {
        LANG,
        lang,
        Lang,
    }
}
