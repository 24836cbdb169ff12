using TsmRTE;

namespace Twins
{
	/// <summary>
	/// Calls a twin makes on the other: a question, and the answer to one.
	/// </summary>
	public interface ICbTwin
	{
		void CbQuestion(string sQuestion);
		void CbAnswer(string sAnswer);
	}

	public interface IOracle
	{
		void Ask(string sAsk);
	}

	/// <summary>
	/// The oracle's reply to an Ask.
	/// </summary>
	public interface ICbOracle
	{
		void CbReply(string sReply);
	}
}
