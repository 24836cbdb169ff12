/*
 * Trigger for Ask, carrying command code 1 and the question text.
 */
namespace Twins
{
	public class TsmTrigger_IOracle___Ask : TsmRTE.TsmTrigger 
	{
		public string sAsk;
		public TsmTrigger_IOracle___Ask(string sAsk ) : base(1)
		{
			this.sAsk=sAsk;
		}
	}
}
