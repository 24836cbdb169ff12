/*
 * A package node in the model tree with no members of its own.
 */
namespace TsmRTE
{
    public class TsmPackage : TsmBase
    {
    }
}
