/*
 * Base node of the state tree: each node links to its parent and builds a display path by
 * recursing up the parents, joining names with '>' and wrapping a name in braces when its parent
 * is a TsmSubFsm.
 */
using System;

namespace TsmRTE {
public class TsmBase
{
	public TsmBase TsmParent = null;
	public String TsmName = "";
	
	public virtual string TotalName() {
		string sName = "";
		if (null != TsmParent) {
			sName = TsmParent.TotalName();
			// An unnamed region under "A" yields "A >", so its child "B" becomes "A >> B" rather
			// than "A > > B".
			string sLast = sName.Substring(sName.Length-1,1);
			if (sLast != ">") sName += " ";
			sName += ">";
			if (!String.IsNullOrEmpty(TsmName)) sName += " ";
		}
		if (TsmParent is TsmSubFsm) {
			return sName + "{" + TsmName + "}";
		}
		return sName + TsmName;
	} // TotalName

	public virtual string FullName() {
		return "( " + TotalName() + " )";
	} // FullName

} // class TsmBase
} // namespace
