/*
 * Compound state CS_60 with two parallel regions. Transition 79 enters it by marking it visited
 * and then running Initial, which enters both regions. It has no outgoing transitions of its own.
 */
using System;
using System.Linq;
using TsmRTE;

namespace Twins
{
	public class Com_0058_0060				: TsmCompound
	{
		public				Com_0058_0060					(TsmBase oParent)
		{
			TsmName				= "CS_60";
			TsmParent			= oParent;
			oReg_0060_0061		= new Reg_0060_0061(this);
			oReg_0060_0072		= new Reg_0060_0072(this);
			mRegions.Add(oReg_0060_0061);
			mRegions.Add(oReg_0060_0072);
			mNrTransitions		= 0;
		}

		public				void Tra_0058_0079					(TsmHandler oHandler)
		{
			AtEntry(oHandler);
			Initial(oHandler);
		}

		public				override void	AtEntry			(TsmHandler oHandler)
		{
			bVisit				= true;
		}

		public				override bool	ExecuteTransition	(TsmHandler oHandler)
		{
			bool						bReact			= false;

			switch (oHandler.Index)
			{
			case 79:
				Tra_0058_0079(oHandler);
				break;
			default:
				// Only index 79 is known here; the method returns false for it.
				throw new TsmException("Unknown Index " + oHandler.Index);
			}
			return bReact;
		}
		private							Reg_0060_0061	oReg_0060_0061;
		private							Reg_0060_0072	oReg_0060_0072;
	}
}
