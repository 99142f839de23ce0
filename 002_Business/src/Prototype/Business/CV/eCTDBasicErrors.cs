/*
 * Outcome codes for checking the ICH and regional backbones, with NO_ERRORS fixed at zero.
 */
namespace Prototype.Business.CV
{
	public enum eCTDBasicErrors
	{
		NO_ERRORS = 0,
		ICH_BACKBONE_NOT_EXISTS,
		ICH_BACKBONE_INVALIDXML,
		ICH_BACKBONE_DTDFAILURES,
		ICH_BACKBONE_NO_M1_LEAF,
		REG_BACKBONE_NOT_EXISTS,
		REG_BACKBONE_INVALIDXML,
		REG_BACKBONE_DTDFAILURES,
		RUNTIME_ERROR_PROCESS_BACKBONE
	}
}
