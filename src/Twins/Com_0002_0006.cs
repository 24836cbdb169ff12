/*
 * Holds two Com_0011_0024 parts, Alice and Bob. On connect it crosses their ports, so Bob's Out2
 * feeds Alice's In2 and Alice's Out2 feeds Bob's In2.
 */
namespace Twins
{
	public class Com_0002_0006 : TsmRTE.TsmPComponent
	{
		private Com_0011_0024 Alice;
		private Com_0011_0024 Bob;

		public Com_0002_0006(TsmRTE.TsmBase oParent,string sInstanceName)
		{
			TsmName = sInstanceName;
			TsmParent = oParent;
			Alice = new Com_0011_0024(this, "Alice");
			Bob = new Com_0011_0024(this, "Bob");
			mNrComponents = 2;
			mComponents = new TsmRTE.TsmComponent[2];
			mComponents[0] = Alice;
			mComponents[1] = Bob;
		}
		public override void TsmConnect(object oObject)
		{
			DoAssembly(Bob,"Out2",Alice,"In2");
			DoAssembly(Alice,"Out2",Bob,"In2");
		}
	}
}
