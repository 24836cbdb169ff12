/*
 * A TsmClass subtype with no added members; Cla_0082_0083 derives from it.
 */
namespace TsmRTE
{
    public class TsmProtocolClass : TsmClass { }
}
