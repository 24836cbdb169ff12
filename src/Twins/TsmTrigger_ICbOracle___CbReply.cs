/*
 * Trigger for CbReply, carrying command code 4 and the reply text.
 */
namespace Twins
{
	public class TsmTrigger_ICbOracle___CbReply : TsmRTE.TsmTrigger 
	{
		public string sReply;
		public TsmTrigger_ICbOracle___CbReply(string sReply ) : base(4)
		{
			this.sReply=sReply;
		}
	}
}
