/*
 * Source of the unit choices Application reads, with Application supplying defaults when none is
 * set.
 */
namespace GNSS
{
	public interface IUnitSettings
	{		
		SystemType SystemType{get;}
		LinearUnit LinearUnit{get;}
		AngularUnit AngularUnit{get;}
		ConfidenceLevel ConfidenceLevel{get;}
	}
}
