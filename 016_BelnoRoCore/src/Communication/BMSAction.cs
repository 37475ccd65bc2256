/*
 * Kind of BMS transfer: read, write, or write then read.
 */
namespace BelnoRo.Core.Communication
{
    public enum BMSAction
    {
        Read,
        Write,
        WriteRead
    }
}
