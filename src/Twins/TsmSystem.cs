/*
 * Builds the root component named Xmi, which holds exactly one child component instance,
 * TwinsTest, and inherits the TsmExecComponent life cycle.
 */
using TsmRTE;

namespace Twins
{
    public class TsmSystem : TsmExecComponent
    {
        Com_0002_0006 TwinsTest;
        public TsmSystem(TsmBase oParent)
        {
            TsmName = "Xmi";
            TsmParent = oParent;
            mNrComponents = 1;
            mComponents = new TsmComponent[mNrComponents];
            TwinsTest = new Com_0002_0006(this, "TwinsTest");
            mComponents[0] = TwinsTest;
        }
    }
}
